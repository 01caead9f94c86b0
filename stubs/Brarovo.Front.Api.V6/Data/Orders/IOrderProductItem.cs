// Stand-in for the Front's plugin API contract, versions 6 and 7: a product item of an order.
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderProductItem : IOrderCookingItem, IOrderProductItemStub
    {
        IProduct Product { get; }
        IOrderGuestItem Guest { get; }

        /// <summary>Price times amount, not rounded.</summary>
        decimal Cost { get; }

        /// <summary>The price of one unit.</summary>
        decimal Price { get; }

        /// <summary>The item's own sum (without its modifiers) after the order's discounts and increases.</summary>
        decimal ResultSum { get; }

        /// <summary>Null when the item is not taxed.</summary>
        decimal? TaxPercent { get; }
    }
}
