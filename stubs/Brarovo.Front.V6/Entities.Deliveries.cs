// Front stand-in: the snapshots of delivery orders, clients, cancel causes and banquets that API version 6 (or 7) hands to a suite.
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal partial class OrderEntity
    {
        /// <summary>The snapshot of an order: a delivery order for an order that is a delivery.</summary>
        public static OrderEntity Create(Restaurant restaurant, Order order)
        {
            return restaurant.State.Deliveries.ContainsKey(order.Id) ? new DeliveryOrderEntity(restaurant, order) : new OrderEntity(restaurant, order);
        }
    }

    internal sealed class DeliveryOrderEntity : OrderEntity, IDeliveryOrder
    {
        public DeliveryOrderEntity(Restaurant restaurant, Order order) : base(restaurant, order)
        {
        }
    }

    internal sealed class ClientEntity : Snapshot, IClient
    {
        public ClientEntity(Client client) : base(client.Id)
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

    internal sealed class ReserveEntity : Snapshot, IReserve
    {
        public ReserveEntity(Reserve reserve) : base(reserve.Id)
        {
        }
    }
}
