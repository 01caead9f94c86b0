// Stand-in for the Front's plugin API contract, version 5: an item at the top level of an order (what IOrder.Items lists).
using System;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderRootItem
    {
        Guid Id { get; }
        OrderItemStatus Status { get; }

        /// <summary>When the item was printed (sent to the kitchen); null while it is not.</summary>
        DateTime? PrintTime { get; }
    }
}
