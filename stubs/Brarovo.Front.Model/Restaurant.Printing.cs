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
