// Stand-in for the Front's plugin API contract, versions 6 and 7: an order as the Front returns it.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Discounts;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Orders
{
    /// <summary>A snapshot of an order at the moment it was read; snapshots of one order are equal by Id.</summary>
    public interface IOrder : IOrderStub
    {
        Guid Id { get; }
        OrderStatus Status { get; }
        IReadOnlyList<IOrderGuestItem> Guests { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }

        /// <summary>The sum of the items' costs before discounts.</summary>
        decimal FullSum { get; }

        /// <summary>The sum the guests pay.</summary>
        decimal ResultSum { get; }

        /// <summary>Null until a price category is set on the order.</summary>
        IPriceCategory PriceCategory { get; }

        /// <summary>Null until an order type is set on the order.</summary>
        IOrderType OrderType { get; }

        /// <summary>The discounts applied to the order; empty when none.</summary>
        IReadOnlyList<IDiscountItem> Discounts { get; }
    }
}
