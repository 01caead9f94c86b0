// Front stand-in: prepayments of an order (preliminary payment items), added, changed and deleted before they are processed.
using System;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>A preliminary payment: the checks of AddPayment; it may exceed the order's sum.</summary>
        public Payment AddPreliminaryPayment(User user, Guid orderId, decimal sum, Guid paymentTypeId, PaymentData data)
        {
            CheckTakesPreliminaryPayments(orderId);
            var payment = AddPayment(user, orderId, Guid.NewGuid(), sum, paymentTypeId, false, data);
            payment.IsPreliminary = true;
            return payment;
        }

        public void DeletePreliminaryPayment(User user, Guid orderId, Guid paymentId)
        {
            EditableOrder(orderId);
            var payment = Payment(orderId, paymentId);
            Fault.Check(payment.IsPreliminary && !payment.IsProcessed, "Only an unprocessed prepayment is deleted this way.");
            State.Payments[orderId].Remove(payment);
        }

        public void ChangePaymentSum(User user, Guid orderId, Guid paymentId, decimal sum)
        {
            Fault.Check(sum > 0, "A payment's sum is positive.");
            EditableOrder(orderId);
            var payment = Payment(orderId, paymentId);
            Fault.Check(!payment.IsProcessed || payment.IsExternal, "The payment is processed.");
            payment.Sum = sum;
        }
    }
}
