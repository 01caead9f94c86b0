// Front stand-in: the snapshots of payment types, payment items and discounts that API version 6 (or 7) hands to a suite.
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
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
}
