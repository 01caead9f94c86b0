// Stand-in for the Front's plugin API contract, versions 6 and 7: an item that stands in the order's item list.
using System;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderRootItem
    {
        Guid Id { get; }
        OrderItemStatus Status { get; }

        /// <summary>When the item was sent to the kitchen; null until it is printed.</summary>
        DateTime? PrintTime { get; }
    }
}
