// Front stand-in: the printers of the restaurant as plain records, and the documents printed on them.
// Nothing is rendered: a print is recorded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public enum PrinterKind
    {
        Bill,
        Document,
        Sticker,
        ReceiptCheque,
    }

    [Serializable]
    public sealed class Printer
    {
        public Guid Id;
        public string Name;
        public PrinterKind Kind;
        /// <summary>The section the printer serves; null for a printer of the host terminal, which serves every section.</summary>
        public Guid? SectionId;
        /// <summary>Whether a lookup with its flag set may return the printer. What the flag stands for is not shown by
        /// the suites, only that their environment has no such printer.</summary>
        public bool AnswersFlag;
    }

    [Serializable]
    public sealed class PrintedDocument
    {
        public Guid PrinterId;
        public string Markup;
        public DateTime Time;
        /// <summary>The order a bill cheque was printed for; null for a document a plugin printed.</summary>
        public Guid? OrderId;
    }

    public sealed partial class State
    {
        public List<PrintedDocument> PrintedDocuments = new List<PrintedDocument>();
    }

    public sealed partial class Restaurant
    {
        private readonly object billChequeHandlersSync = new object();
        private readonly List<Func<Guid, string>> billChequeHandlers = new List<Func<Guid, string>>();

        /// <summary>Calls <paramref name="handler"/> with the order's id before each bill cheque is printed, until the
        /// returned subscription is disposed; what the handler returns (markup, or null) is added to the cheque.
        /// The handlers have a lock of their own, so a handler may unsubscribe while it is called.</summary>
        public IDisposable SubscribeOnBillChequePrinting(Func<Guid, string> handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            lock (billChequeHandlersSync)
                billChequeHandlers.Add(handler);
            return new Subscription(() =>
            {
                lock (billChequeHandlersSync)
                    billChequeHandlers.Remove(handler);
            });
        }

        /// <summary>Bills the order (see <see cref="Bill"/>) and records its bill cheque on the bill printer of the
        /// order's section. The subscribed handlers are called first, outside the restaurant's lock (they call back
        /// into plugins), and only when the order can be billed.</summary>
        public void PrintBillCheque(User user, Guid orderId)
        {
            Locked(() =>
            {
                var state = State;
                State = state.Copy();
                try
                {
                    Bill(user, orderId);
                }
                finally
                {
                    State = state;
                }
            });

            List<Func<Guid, string>> handlers;
            lock (billChequeHandlersSync)
                handlers = billChequeHandlers.ToList();
            var additions = new List<string>();
            foreach (var handler in handlers)
            {
                try
                {
                    var markup = handler(orderId);
                    if (markup != null)
                        additions.Add(markup);
                }
                catch (Exception e)
                {
                    // A plugin that is gone or fails does not stop the printing.
                    Console.WriteLine("bill cheque handler failed: {0}", e.Message);
                }
            }

            Submit(() =>
            {
                Bill(user, orderId);
                var order = Order(orderId);
                Guid? sectionId = order.TableIds.Count > 0 ? Table(order.TableIds[0]).SectionId : (Guid?)null;
                var printer = TryGetPrinter(PrinterKind.Bill, sectionId, false)
                    ?? throw new Fault(FaultKind.ConstraintViolation, "No bill printer.");
                var markup = string.Format("<bill order=\"{0}\" sum=\"{1}\">{2}</bill>", order.Number, order.FullSum, string.Concat(additions));
                State.PrintedDocuments.Add(new PrintedDocument { PrinterId = printer.Id, Markup = markup, Time = DateTime.Now, OrderId = orderId });
            });
        }

        private sealed class Subscription : IDisposable
        {
            private Action dispose;

            public Subscription(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                System.Threading.Interlocked.Exchange(ref dispose, null)?.Invoke();
            }
        }

        /// <summary>The host terminal's printers, one of each kind.</summary>
        public List<Printer> Printers { get; } = Enum.GetValues(typeof(PrinterKind)).Cast<PrinterKind>()
            .Select(kind => new Printer { Id = Guid.NewGuid(), Name = kind + " printer", Kind = kind })
            .ToList();

        /// <summary>The printer of the kind for the section (null: the host terminal), or null when there is none:
        /// a printer of the section itself first, else one of the host terminal.</summary>
        public Printer TryGetPrinter(PrinterKind kind, Guid? sectionId, bool flag)
        {
            return Locked(() => Printers
                .Where(printer => printer.Kind == kind && (!flag || printer.AnswersFlag))
                .Where(printer => printer.SectionId == null || printer.SectionId == sectionId)
                .OrderBy(printer => printer.SectionId == null ? 1 : 0)
                .FirstOrDefault());
        }

        public Printer Printer(Guid printerId)
        {
            return Printers.FirstOrDefault(printer => printer.Id == printerId)
                ?? throw new Fault(FaultKind.EntityNotFound, "No such printer.");
        }

        /// <summary>Records that the markup was printed on the printer.</summary>
        public void Print(Guid printerId, string markup, Guid? orderId = null)
        {
            if (markup == null)
                throw new ArgumentNullException(nameof(markup));
            Submit(() =>
            {
                Printer(printerId);
                State.PrintedDocuments.Add(new PrintedDocument { PrinterId = printerId, Markup = markup, Time = DateTime.Now, OrderId = orderId });
            });
        }
    }
}
