// Front stand-in: the snapshots of clients, streets, regions and delivery orders that API version 6 (or 7) hands to a suite.
using System;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class DeliveryOrderEntity : OrderEntity, IDeliveryOrder
    {
        public DeliveryOrderEntity(Restaurant restaurant, Order order) : base(restaurant, order)
        {
        }
    }

    internal sealed class DeliveryCancelCauseEntity : Snapshot, IDeliveryCancelCause
    {
        public DeliveryCancelCauseEntity(DeliveryCancelCause cause) : base(cause.Id)
        {
            Name = cause.Name;
        }

        public string Name { get; }
    }

    internal sealed class RegionEntity : Snapshot, IRegion
    {
        public RegionEntity(Region region) : base(region.Id)
        {
            Name = region.Name;
        }

        public string Name { get; }
    }
}
