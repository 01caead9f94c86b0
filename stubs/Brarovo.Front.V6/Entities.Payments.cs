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
            IsPreliminary = payment.IsPreliminary;
            IsExternal = payment.IsExternal;
            IsProcessed = payment.IsProcessed;
        }

        public decimal Sum { get; }
        public IPaymentType Type { get; }
        public bool IsPrepay { get; }
        public bool IsPreliminary { get; }
        public bool IsExternal { get; }
        public bool IsProcessed { get; }
    }
}
