// Front stand-in: the snapshots of payment types, payment items, users, discounts and clients that API version 5
// hands to a suite, and how its payment data maps onto the restaurant's.
using System;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class PaymentTypeEntity : Snapshot, IPaymentType
    {
        public PaymentTypeEntity(PaymentType type) : base(type.Id)
        {
        }
    }

    internal sealed class PaymentItemEntity : Snapshot, IPaymentItem
    {
        public PaymentItemEntity(Payment payment) : base(payment.Id)
        {
            Sum = payment.Sum;
        }

        public decimal Sum { get; }
    }

    internal static partial class Map
    {
        public static PaymentData PaymentData(PaymentItemAdditionalData additionalData)
        {
            switch (additionalData)
            {
                case null:
                    return null;
                case CardPaymentItemAdditionalData card:
                    return new PaymentData { CardNumber = card.CardNumber };
                case CreditPaymentItemAdditionalData credit:
                    return new PaymentData { CounteragentUserId = credit.CounteragentUserId };
                case WriteoffPaymentItemAdditionalData writeoff:
                    return new PaymentData { HasReason = true, Reason = writeoff.Reason };
                default:
                    throw new ArgumentException("Unknown additional data.", nameof(additionalData));
            }
        }
    }
}
