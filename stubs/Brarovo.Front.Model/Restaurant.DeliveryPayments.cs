// Front stand-in: payments and prepayments of orders, and the cafe session.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class PaymentType
    {
        public Guid Id;
        public string Name;
    }

    [Serializable]
    public sealed class Payment
    {
        public Guid Id;
        public Guid TypeId;
        public decimal Sum;
        public bool IsPreliminary;
        public bool IsExternal;
        public bool IsProcessed;
    }

    public sealed partial class State
    {
        public Dictionary<Guid, List<Payment>> OrderPayments = new Dictionary<Guid, List<Payment>>();
        public bool CafeSessionClosed;
    }

    public sealed partial class Restaurant
    {
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();

        public PaymentType PaymentType(Guid paymentTypeId)
        {
            return PaymentTypes.FirstOrDefault(type => type.Id == paymentTypeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such payment type.");
        }

        public List<Payment> Payments(Guid orderId)
        {
            return State.OrderPayments.TryGetValue(orderId, out var payments) ? payments : new List<Payment>();
        }

        public Payment AddPayment(User user, Guid orderId, decimal sum, Guid typeId, bool isPreliminary, bool isExternal, bool isProcessed)
        {
            Fault.Check(sum > 0, "A payment's sum is positive.");
            var type = PaymentType(typeId);
            EditableOrder(orderId);
            var payment = new Payment { Id = Guid.NewGuid(), TypeId = type.Id, Sum = sum, IsPreliminary = isPreliminary, IsExternal = isExternal, IsProcessed = isProcessed };
            if (!State.OrderPayments.ContainsKey(orderId))
                State.OrderPayments[orderId] = new List<Payment>();
            State.OrderPayments[orderId].Add(payment);
            return payment;
        }

        private Payment Payment(Guid orderId, Guid paymentId)
        {
            return Payments(orderId).FirstOrDefault(payment => payment.Id == paymentId) ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such payment.");
        }

        public void DeletePreliminaryPayment(User user, Guid orderId, Guid paymentId)
        {
            EditableOrder(orderId);
            var payment = Payment(orderId, paymentId);
            Fault.Check(payment.IsPreliminary && !payment.IsProcessed, "Only an unprocessed prepayment is deleted this way.");
            State.OrderPayments[orderId].Remove(payment);
        }

        public void ChangePaymentSum(User user, Guid orderId, Guid paymentId, decimal sum)
        {
            Fault.Check(sum > 0, "A payment's sum is positive.");
            EditableOrder(orderId);
            var payment = Payment(orderId, paymentId);
            Fault.Check(!payment.IsProcessed || payment.IsExternal, "The payment is processed.");
            payment.Sum = sum;
        }

        /// <summary>Processes a prepayment (a preliminary or an external payment); it needs an open cafe session.</summary>
        public void ProcessPrepay(User user, Guid orderId, Guid paymentId)
        {
            EditableOrder(orderId);
            var payment = Payment(orderId, paymentId);
            Fault.Check(payment.IsPreliminary || payment.IsExternal, "Only a prepayment is processed ahead.");
            Fault.Check(!State.CafeSessionClosed, "A prepayment is processed in an open cafe session.");
            payment.IsProcessed = true;
        }

        public void OpenCafeSession(User user)
        {
            State.CafeSessionClosed = false;
        }

        public void CloseCafeSession(User user)
        {
            State.CafeSessionClosed = true;
        }

        private void SeedDeliveryPayments()
        {
            PaymentTypes.Add(new PaymentType { Id = new Guid("09322F46-578A-D210-ADD7-EEC222A08871"), Name = "Наличные" });
            PaymentTypes.Add(new PaymentType { Id = new Guid("97AEFC0E-FE69-0739-A547-406128BA2D43"), Name = "Diners" });
        }
    }
}
