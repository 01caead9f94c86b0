// Front stand-in: payment types, the payments of an order and paying (closing) it.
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
        public Guid PaymentTypeId;
        public decimal Sum;
        /// <summary>Whether the payment is processed (by an external processor, which the stand-in does not rebuild).</summary>
        public bool IsProcessed;
        /// <summary>What came with the payment (a card number, a counteragent, a reason), as text; null for nothing.</summary>
        public string AdditionalData;
        /// <summary>Added by a plugin as a payment taken outside the Front (AddExternalPaymentItem).</summary>
        public bool IsExternal;
        /// <summary>An external payment processed as a prepayment (ProcessPrepay).</summary>
        public bool IsPrepay;
    }

    public sealed partial class State
    {
        /// <summary>The payments of each order, by the order's id.</summary>
        public Dictionary<Guid, List<Payment>> Payments = new Dictionary<Guid, List<Payment>>();
    }

    public sealed partial class Restaurant
    {
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();

        private void SeedPayments()
        {
            PaymentTypes.Add(new PaymentType { Id = new Guid("09322F46-578A-D210-ADD7-EEC222A08871"), Name = "Наличные" });
            PaymentTypes.Add(new PaymentType { Id = new Guid("97AEFC0E-FE69-0739-A547-406128BA2D43"), Name = "Diners" });
        }

        public PaymentType PaymentType(Guid paymentTypeId)
        {
            return PaymentTypes.FirstOrDefault(type => type.Id == paymentTypeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such payment type.");
        }

        public IReadOnlyList<Payment> Payments(Guid orderId)
        {
            return State.Payments.TryGetValue(orderId, out var payments) ? payments : new List<Payment>();
        }

        /// <summary>Adds a payment of a positive sum to an order that is not closed.</summary>
        public Payment AddPayment(User user, Guid orderId, Guid paymentId, decimal sum, Guid paymentTypeId, bool isProcessed, string additionalData, bool isExternal = false)
        {
            var order = Order(orderId);
            Fault.Check(order.Status == OrderStatus.New || order.Status == OrderStatus.Bill, "The order is closed.");
            PaymentType(paymentTypeId);
            Fault.Check(sum > 0, "Wrong payment sum: " + sum);
            if (!State.Payments.TryGetValue(orderId, out var payments))
                State.Payments[orderId] = payments = new List<Payment>();
            var payment = new Payment { Id = paymentId, PaymentTypeId = paymentTypeId, Sum = sum, IsProcessed = isProcessed, AdditionalData = additionalData, IsExternal = isExternal };
            payments.Add(payment);
            return payment;
        }

        /// <summary>The payment of the order; ArgumentException when the order has no such payment (any more).</summary>
        public Payment Payment(Guid orderId, Guid paymentId)
        {
            return Payments(orderId).FirstOrDefault(payment => payment.Id == paymentId)
                ?? throw new ArgumentException("The order has no such payment item.", "paymentItem");
        }

        /// <summary>Deletes an external payment of an order that is not closed.</summary>
        public void DeleteExternalPayment(User user, Guid orderId, Guid paymentId)
        {
            var order = Order(orderId);
            var payment = Payment(orderId, paymentId);
            Fault.Check(payment.IsExternal, "The payment item is not external.");
            Fault.Check(order.Status == OrderStatus.New || order.Status == OrderStatus.Bill, "The order is closed.");
            Fault.Check(!payment.IsPrepay, "The payment item is a processed prepayment.");
            State.Payments[orderId].Remove(payment);
        }

        /// <summary>Makes an external payment of an order a prepayment: the user needs the right, the cafe session must be
        /// open, the order not closed. When a receipt is asked for, it is recorded as printed on the receipt printer.</summary>
        public void ProcessPrepay(User user, Guid orderId, Guid paymentId, bool needReceipt, string email)
        {
            var order = Order(orderId);
            var payment = Payment(orderId, paymentId);
            user.Demand(Right.ProcessPrepay);
            Fault.Check(IsCafeSessionOpen, "The cafe session is closed.");
            Fault.Check(order.Status == OrderStatus.New || order.Status == OrderStatus.Bill, "The order is closed.");
            Fault.Check(payment.IsExternal, "Only an external payment item can be a prepayment.");
            Fault.Check(!payment.IsPrepay, "The payment item is a prepayment already.");
            payment.IsPrepay = true;
            if (needReceipt)
            {
                var printer = TryGetPrinter(PrinterKind.ReceiptCheque, null, false)
                    ?? throw new Fault(FaultKind.ConstraintViolation, "No receipt printer.");
                var markup = string.Format("<receipt order=\"{0}\" sum=\"{1}\" email=\"{2}\"/>", order.Number, payment.Sum, System.Security.SecurityElement.Escape(email ?? ""));
                State.PrintedDocuments.Add(new PrintedDocument { PrinterId = printer.Id, Markup = markup, Time = DateTime.Now, OrderId = orderId });
            }
        }

        /// <summary>Pays and closes the order: the cafe session must be open, the order not closed, and its payments must
        /// cover its sum exactly. Items not printed yet are printed.</summary>
        public void PayOrder(User user, Guid orderId)
        {
            var order = Order(orderId);
            Fault.Check(IsCafeSessionOpen, "The cafe session is closed.");
            Fault.Check(order.Status == OrderStatus.New || order.Status == OrderStatus.Bill, "The order is closed.");
            Fault.Check(order.ActiveItems.Any(), "The order is empty.");
            Fault.Check(Payments(orderId).Sum(payment => payment.Sum) == order.FullSum, "The payments do not match the order's sum.");
            Print(order, order.ActiveItems.Where(item => !item.IsPrinted).ToList());
            order.Status = OrderStatus.Closed;
            order.BillTime = order.BillTime ?? DateTime.Now;
            order.CloseTime = DateTime.Now;
        }
    }
}
