// Stand-in for the Front's plugin API contract, versions 6 and 7: a product item of an order.
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderProductItem : IOrderCookingItem, IOrderProductItemStub
    {
        IProduct Product { get; }

        /// <summary>The price of one unit, without modifiers.</summary>
        decimal Price { get; }

        /// <summary>The simple modifiers the product takes.</summary>
        IReadOnlyList<ISimpleModifier> AvailableSimpleModifiers { get; }

        /// <summary>The group modifiers the product takes.</summary>
        IReadOnlyList<IGroupModifier> AvailableGroupModifiers { get; }

        /// <summary>The modifiers added to the item.</summary>
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }

        /// <summary>Price times amount, not rounded.</summary>
        decimal Cost { get; }


        /// <summary>The item's own sum (without its modifiers) after the order's discounts and increases.</summary>
        decimal ResultSum { get; }

        /// <summary>Null when the item is not taxed.</summary>
        decimal? TaxPercent { get; }
    }
}
