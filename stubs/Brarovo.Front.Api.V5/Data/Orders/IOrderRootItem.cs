// Stand-in for the Front's plugin API contract, version 5: an item at the top level of an order (what IOrder.Items lists).
using System;
using Brarovo.Front.Api.V5.Data.Assortment;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderRootItem
    {
        Guid Id { get; }
        OrderItemStatus Status { get; }

        IOrderGuestItem Guest { get; }

        OrderItemCourse Course { get; }

        /// <summary>Null for an item without a size.</summary>
        IProductSize Size { get; }

        /// <summary>When the item was sent to the kitchen; null until then.</summary>
        DateTime? PrintTime { get; }
    }
}
