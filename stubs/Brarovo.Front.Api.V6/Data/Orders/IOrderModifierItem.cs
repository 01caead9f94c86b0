// Stand-in for the Front's plugin API contract, versions 6 and 7: a modifier added to an order item.
namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderModifierItem
    {
        /// <summary>Null when the modifier is not taxed.</summary>
        decimal? TaxPercent { get; }

        /// <summary>The price of one unit.</summary>
        decimal Price { get; }

        /// <summary>Price x the modifier's amount x its item's amount, after the order's discounts and increases.</summary>
        decimal ResultSum { get; }
    }
}
