// Stand-in for the Front's plugin API contract, versions 6 and 7: an item that stands in the order's item list.
using System;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api.Data.Orders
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
