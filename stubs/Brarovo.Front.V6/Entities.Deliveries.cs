// Front stand-in: the snapshots of clients, deliveries, sessions' users and payments that API version 6 (or 7) hands to a suite.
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

    internal sealed class PaymentTypeEntity : Snapshot, IPaymentType
    {
        public PaymentTypeEntity(PaymentType type) : base(type.Id)
        {
            Name = type.Name;
        }

        public string Name { get; }
    }

    internal sealed class PaymentItemEntity : Snapshot, IPaymentItem
    {
        public PaymentItemEntity(Restaurant restaurant, Payment payment) : base(payment.Id)
        {
            Sum = payment.Sum;
            Type = new PaymentTypeEntity(restaurant.PaymentType(payment.PaymentTypeId));
            IsPrepay = payment.IsPrepay;
        }

        public decimal Sum { get; }
        public IPaymentType Type { get; }
        public bool IsPrepay { get; }
    }
}

namespace Brarovo.Front.Service
{
    /// <summary>One object per discount type, handed out every time: a suite compares discount types with ==, which holds
    /// for two proxies only when they stand for the same server object.</summary>
    internal sealed class DiscountTypeEntity : Snapshot, IDiscountType
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<System.Guid, DiscountTypeEntity> Entities =
            new System.Collections.Concurrent.ConcurrentDictionary<System.Guid, DiscountTypeEntity>();

        private DiscountTypeEntity(DiscountType type) : base(type.Id)
        {
            Name = type.Name;
        }

        public static DiscountTypeEntity Of(DiscountType type)
        {
            return Entities.GetOrAdd(type.Id, _ => new DiscountTypeEntity(type));
        }

        public string Name { get; }
    }

    internal sealed class DiscountItemEntity : Snapshot, IDiscountItem
    {
        public DiscountItemEntity(Restaurant restaurant, Discount discount) : base(discount.Id)
        {
            DiscountType = DiscountTypeEntity.Of(restaurant.DiscountType(discount.DiscountTypeId));
        }

        public IDiscountType DiscountType { get; }
    }

    internal sealed class ReserveEntity : Snapshot, IReserve
    {
        public ReserveEntity(Reserve reserve) : base(reserve.Id)
        {
        }
    }
}
