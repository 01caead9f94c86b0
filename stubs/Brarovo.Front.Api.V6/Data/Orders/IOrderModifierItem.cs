// Stand-in for the Front's plugin API contract, versions 6 and 7: a modifier added to an order item.
using System;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderModifierItem
    {
        Guid Id { get; }

        IProduct Product { get; }

        /// <summary>The amount in the item: for a modifier counted per unit of the item, the amount added times the
        /// item's amount.</summary>
        decimal Amount { get; }

        decimal Price { get; }

        /// <summary>Price times amount.</summary>
        decimal Cost { get; }

        /// <summary>Null when the modifier is not taxed.</summary>
        decimal? TaxPercent { get; }


        /// <summary>Price x the modifier's amount x its item's amount, after the order's discounts and increases.</summary>
        decimal ResultSum { get; }
    }
}
