// Front stand-in: the printer lookups and plain printing of API version 6 (or 7), mapped onto the restaurant.
using System;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IPrinterRef TryGetBillPrinter(IRestaurantSection section, bool flag)
        {
            return TryGetPrinter(PrinterKind.Bill, section, flag);
        }

        public IPrinterRef TryGetDocumentPrinter(IRestaurantSection section, bool flag)
        {
            return TryGetPrinter(PrinterKind.Document, section, flag);
        }

        public IPrinterRef TryGetStickerPrinter(IRestaurantSection section, bool flag)
        {
            return TryGetPrinter(PrinterKind.Sticker, section, flag);
        }

        public IPrinterRef TryGetReceiptChequePrinter(bool flag)
        {
            return TryGetPrinter(PrinterKind.ReceiptCheque, null, flag);
        }

        private IPrinterRef TryGetPrinter(PrinterKind kind, IRestaurantSection section, bool flag)
        {
            var sectionId = section == null ? (Guid?)null : Id(section, nameof(section));
            var printer = restaurant.TryGetPrinter(kind, sectionId, flag);
            return printer == null ? null : new PrinterEntity(printer);
        }

        public void Print(IPrinterRef printer, Document document)
        {
            var printerId = Id(printer, nameof(printer));
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (document.Markup == null)
                throw new ArgumentException("The document has no markup.", nameof(document));
            restaurant.Print(printerId, document.Markup.ToString());
        }
    }

    internal sealed class PrinterEntity : Snapshot, IPrinterRef
    {
        public PrinterEntity(Printer printer) : base(printer.Id)
        {
        }
    }
}
