// Stand-in for the Front's plugin API contract, version 5: an order, its sum after discounts and its discounts.
using System.Collections.Generic;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public partial interface IOrder
    {
        /// <summary>The sum to pay: the items' costs with the order's discounts and increases applied.</summary>
        decimal ResultSum { get; }

        /// <summary>The discounts and increases of the order; empty, never null, when there are none.</summary>
        IReadOnlyList<IDiscountItem> Discounts { get; }
    }

    public partial interface IOrderProductItem
    {
        decimal Price { get; }

        /// <summary>The item's own cost (price times amount) after discounts.</summary>
        decimal ResultSum { get; }
    }

    public partial interface IOrderModifierItem
    {
        decimal Price { get; }

        /// <summary>The modifier's cost (price times its amount times the item's amount) after discounts.</summary>
        decimal ResultSum { get; }
    }
}
