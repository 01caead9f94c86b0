// Front stand-in: payment types, the payments of an order and paying (closing) it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public enum PaymentKind
    {
        Cash,
        Card,
        /// <summary>The sum is owed by a counteragent (an employee or a supplier).</summary>
        Credit,
        /// <summary>The sum is written off, for a reason.</summary>
        Writeoff,
        /// <summary>Settled through documents (certificates): never added to an order by a plugin.</summary>
        DocumentsCirculation,
    }

    public enum CounteragentKind
    {
        Employee,
        Supplier,
    }

    [Serializable]
    public sealed class PaymentType
    {
        public Guid Id;
        public string Name;
        public PaymentKind Kind;
        /// <summary>For credit: who may owe the sum.</summary>
        public CounteragentKind CounteragentKind;
        /// <summary>For credit: the counteragent must authorize the payment with a card, which a plugin cannot do.</summary>
        public bool NeedsCounteragentCard;
        /// <summary>For a write-off: a reason must be given.</summary>
        public bool NeedsReason;
    }

    /// <summary>A user who can owe a credit payment besides the employees: a supplier, and whether every payment on its
    /// credit must be authorized (which a plugin cannot do).</summary>
    public sealed class Counteragent
    {
        public Guid UserId;
        public CounteragentKind Kind;
        public bool NeedsAuthorization;
    }

    /// <summary>What a payment carries besides its sum, as a plugin gave it.</summary>
    public sealed class PaymentData
    {
        public string CardNumber;
        public Guid? CounteragentUserId;
        public bool HasReason;
        public string Reason;
    }

    [Serializable]
    public sealed class Payment
    {
        public Guid Id;
        public Guid PaymentTypeId;
        public decimal Sum;
        /// <summary>Whether the payment is processed: an external one as the plugin says; a regular one when the order is paid.</summary>
        public bool IsProcessed;
        /// <summary>What came with the payment (a card number, a counteragent, a reason), as text; null for nothing.</summary>
        public string AdditionalData;
        /// <summary>Added by a plugin as a payment taken outside the Front (AddExternalPaymentItem).</summary>
        public bool IsExternal;
        /// <summary>An external payment processed as a prepayment (ProcessPrepay).</summary>
        public bool IsPrepay;
        /// <summary>Added as a prepayment (AddPreliminaryPaymentItem); processed by ProcessPrepay.</summary>
        public bool IsPreliminary;
    }

    public sealed partial class State
    {
        /// <summary>The payments of each order, by the order's id.</summary>
        public Dictionary<Guid, List<Payment>> Payments = new Dictionary<Guid, List<Payment>>();
    }

    public sealed partial class Restaurant
    {
        public const int MaxPaymentReasonLength = 255;

        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();
        public List<Counteragent> Counteragents { get; } = new List<Counteragent>();

        private void SeedPayments()
        {
            PaymentTypes.Add(new PaymentType { Id = new Guid("09322F46-578A-D210-ADD7-EEC222A08871"), Name = "Наличные", Kind = PaymentKind.Cash });
            PaymentTypes.Add(new PaymentType { Id = new Guid("97AEFC0E-FE69-0739-A547-406128BA2D43"), Name = "Diners", Kind = PaymentKind.Card });
            PaymentTypes.Add(new PaymentType { Id = new Guid("5F4C28BD-0843-9023-60E6-AFDACDA8F76B"), Name = "MasterCard Electronic", Kind = PaymentKind.Card });
            PaymentTypes.Add(new PaymentType { Id = new Guid("59581E19-A2A6-B14F-2F06-E3CB78FE7311"), Name = "Maestro", Kind = PaymentKind.Card });
            PaymentTypes.Add(new PaymentType { Id = new Guid("193CEF86-B6BD-287D-8363-5BDEAA1C7630"), Name = "В кредит", Kind = PaymentKind.Credit, CounteragentKind = CounteragentKind.Employee, NeedsCounteragentCard = true });
            PaymentTypes.Add(new PaymentType { Id = new Guid("0C711ECC-5D27-4D77-A719-7DAD6D166D93"), Name = "Поставщикам", Kind = PaymentKind.Credit, CounteragentKind = CounteragentKind.Supplier });
            PaymentTypes.Add(new PaymentType { Id = new Guid("DC8D79D6-210E-4211-991B-88F6F9D7AFC9"), Name = "Сотрудникам", Kind = PaymentKind.Credit, CounteragentKind = CounteragentKind.Employee });
            PaymentTypes.Add(new PaymentType { Id = new Guid("31A49B50-57A0-4FB6-9870-6BDA474E4DF9"), Name = "Для актёров", Kind = PaymentKind.Writeoff, NeedsReason = true });
            PaymentTypes.Add(new PaymentType { Id = new Guid("70336BD6-39F8-49B3-B359-30A54A960BA8"), Name = "Питание сотрудников", Kind = PaymentKind.Writeoff });
            PaymentTypes.Add(new PaymentType { Id = new Guid("D6E904DF-B5E4-46ED-AD49-B80E6AAB855E"), Name = "Списание по сертификату", Kind = PaymentKind.DocumentsCirculation });

            var firstSupplier = new User(new Guid("E1A16DC5-59FB-4B13-9F87-374A2582E1C5"), "Поставщик1", null);
            var secondSupplier = new User(new Guid("59326AA8-EB57-480F-A1A0-16B711416966"), "Поставщик2", null);
            // Before the centralized delivery user, which stays the last user.
            Users.Insert(Users.FindIndex(user => user.Pin == CentralizedDeliveryUserPin), firstSupplier);
            Users.Insert(Users.FindIndex(user => user.Pin == CentralizedDeliveryUserPin), secondSupplier);
            Counteragents.Add(new Counteragent { UserId = firstSupplier.Id, Kind = CounteragentKind.Supplier, NeedsAuthorization = true });
            Counteragents.Add(new Counteragent { UserId = secondSupplier.Id, Kind = CounteragentKind.Supplier });
        }

        public PaymentType PaymentType(Guid paymentTypeId)
        {
            return PaymentTypes.FirstOrDefault(type => type.Id == paymentTypeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such payment type.");
        }

        public IReadOnlyList<Payment> Payments(Guid orderId)
        {
            return State.Payments.TryGetValue(orderId, out var payments) ? payments : new List<Payment>();
        }

        public decimal ProcessedPaymentsSum(Guid orderId)
        {
            return Payments(orderId).Where(payment => payment.IsProcessed).Sum(payment => payment.Sum);
        }

        private static bool IsOpen(Order order)
        {
            return order.Status == OrderStatus.New || order.Status == OrderStatus.Bill;
        }

        /// <summary>Adds a payment to an order that is not closed; see the checks in the body.</summary>
        public Payment AddPayment(User user, Guid orderId, Guid paymentId, decimal sum, Guid paymentTypeId, bool isProcessed, PaymentData data, bool isExternal = false)
        {
            var type = PaymentType(paymentTypeId);
            var order = Order(orderId);
            user.Demand(Right.EditPayments);
            Fault.Check(sum >= 0, "A payment sum is not negative: " + sum);
            if (decimal.Round(sum, 2) != sum)
                throw new ArgumentOutOfRangeException(nameof(sum), sum, "A payment sum has at most two decimals.");
            if (type.Kind == PaymentKind.DocumentsCirculation)
                throw new Fault(FaultKind.EntityUsing, "A payment type of documents circulation is not added to an order.");
            Fault.Check(IsOpen(order), "The order is closed.");
            Fault.Check(Payments(orderId).All(payment => payment.PaymentTypeId != type.Id), "The order has a payment of this type already.");
            var text = CheckPaymentData(type, data);
            if (!State.Payments.TryGetValue(orderId, out var payments))
                State.Payments[orderId] = payments = new List<Payment>();
            var payment = new Payment
            {
                Id = paymentId,
                PaymentTypeId = paymentTypeId,
                Sum = sum,
                IsProcessed = isExternal && isProcessed,
                AdditionalData = text,
                IsExternal = isExternal,
            };
            payments.Add(payment);
            return payment;
        }

        /// <summary>Checks what a payment of the type carries and returns it as text.</summary>
        private string CheckPaymentData(PaymentType type, PaymentData data)
        {
            switch (type.Kind)
            {
                case PaymentKind.Credit:
                    if (data?.CounteragentUserId == null)
                        throw new ArgumentNullException("additionalData", "A credit payment names its counteragent.");
                    var counteragentId = data.CounteragentUserId.Value;
                    User(counteragentId);
                    var counteragent = Counteragents.FirstOrDefault(c => c.UserId == counteragentId)
                        ?? new Counteragent { UserId = counteragentId, Kind = CounteragentKind.Employee };
                    if (counteragent.Kind != type.CounteragentKind)
                        throw new Fault(FaultKind.PaymentTypeConfiguration, "The payment type does not take this counteragent.");
                    if (type.NeedsCounteragentCard || counteragent.NeedsAuthorization)
                        throw new Fault(FaultKind.PaymentTypeConfiguration, "The payment needs an authorization the plugin cannot give.");
                    return "counteragent " + counteragentId;
                case PaymentKind.Writeoff:
                    if (type.NeedsReason && (data == null || !data.HasReason))
                        throw new ArgumentNullException("additionalData", "The payment type needs a reason.");
                    var reason = data?.Reason;
                    if (type.NeedsReason && string.IsNullOrWhiteSpace(reason))
                        throw new Fault(FaultKind.PaymentTypeConfiguration, "The payment type needs a reason.");
                    if (reason != null && reason.Length > MaxPaymentReasonLength)
                        throw new Fault(FaultKind.PaymentTypeConfiguration, "The reason is too long.");
                    return reason;
                default:
                    return data?.CardNumber;
            }
        }

        /// <summary>Deletes a regular payment of an order that is not closed.</summary>
        public void DeletePayment(User user, Guid orderId, Guid paymentId)
        {
            var order = Order(orderId);
            user.Demand(Right.EditPayments);
            var payment = Payments(orderId).FirstOrDefault(p => p.Id == paymentId)
                ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such payment item.");
            Fault.Check(!payment.IsExternal, "An external payment item is deleted with DeleteExternalPaymentItem.");
            Fault.Check(IsOpen(order), "The order is closed.");
            State.Payments[orderId].Remove(payment);
        }

        /// <summary>The payment of the order; ArgumentException when the order has no such payment (any more).</summary>
        public Payment Payment(Guid orderId, Guid paymentId)
        {
            return Payments(orderId).FirstOrDefault(payment => payment.Id == paymentId)
                ?? throw new ArgumentException("The order has no such payment item.", "paymentItem");
        }

        /// <summary>Deletes an external payment (processed or not, but not a processed prepayment) of an order that is not closed.</summary>
        public void DeleteExternalPayment(User user, Guid orderId, Guid paymentId)
        {
            var order = Order(orderId);
            user.Demand(Right.EditPayments);
            var payment = Payment(orderId, paymentId);
            Fault.Check(payment.IsExternal, "The payment item is not external.");
            Fault.Check(IsOpen(order), "The order is closed.");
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
            Fault.Check(IsOpen(order), "The order is closed.");
            Fault.Check(payment.IsExternal || payment.IsPreliminary, "Only an external or preliminary payment item can be a prepayment.");
            Fault.Check(!payment.IsPrepay, "The payment item is a prepayment already.");
            payment.IsPrepay = true;
            if (payment.IsPreliminary)
                payment.IsProcessed = true;
            if (needReceipt)
            {
                var printer = TryGetPrinter(PrinterKind.ReceiptCheque, null, false)
                    ?? throw new Fault(FaultKind.ConstraintViolation, "No receipt printer.");
                var markup = string.Format("<receipt order=\"{0}\" sum=\"{1}\" email=\"{2}\"/>", order.Number, payment.Sum, System.Security.SecurityElement.Escape(email ?? ""));
                State.PrintedDocuments.Add(new PrintedDocument { PrinterId = printer.Id, Markup = markup, Time = DateTime.Now, OrderId = orderId });
            }
        }

        /// <summary>
        /// Pays and closes the order. Every refusal is a PaymentActionFailed fault: the user needs the right and an open
        /// personal session, the cafe session must be open, the order open and not empty, its external payments
        /// processed, and its payments must cover its sum exactly. Items not printed yet are printed; the payments become
        /// processed.
        /// </summary>
        public void PayOrder(User user, Guid orderId)
        {
            var order = Order(orderId);
            void Check(bool condition, string message)
            {
                if (!condition)
                    throw new Fault(FaultKind.PaymentActionFailed, message);
            }
            Check(user.Rights.Contains(Right.PayOrder), user.Name + " may not pay orders.");
            Check(State.PersonalSessionUserIds.Contains(user.Id), "The user's personal session is not open.");
            Check(IsCafeSessionOpen, "The cafe session is closed.");
            Check(IsOpen(order), "The order is closed.");
            Check(order.ActiveItems.Any(), "The order is empty.");
            var payments = Payments(orderId);
            Check(payments.All(payment => !payment.IsExternal || payment.IsProcessed), "An external payment item is not processed.");
            Check(payments.Sum(payment => payment.Sum) == order.FullSum, "The payments do not match the order's sum.");
            Print(order, order.ActiveItems.Where(item => !item.IsPrinted).ToList());
            foreach (var payment in payments)
                payment.IsProcessed = true;
            order.Status = OrderStatus.Closed;
            order.BillTime = order.BillTime ?? DateTime.Now;
            order.CloseTime = DateTime.Now;
        }
    }
}
