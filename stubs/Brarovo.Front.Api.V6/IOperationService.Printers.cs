// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (printers part).
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Print;

namespace Brarovo.Front.Api
{
    /// <remarks>
    /// Each lookup takes the section whose printer is wanted (null: the printer of the host terminal) and a flag.
    /// The suites show only that with the flag set the lookup finds no printer where without it it finds one;
    /// what the flag asks for is not shown. Version 7 lets the flag (and the section) be left out.
    /// </remarks>
    public partial interface IOperationService
    {
#if V7
        IPrinterRef TryGetBillPrinter(IRestaurantSection section, bool flag = false);

        IPrinterRef TryGetDocumentPrinter(IRestaurantSection section, bool flag = false);

        IPrinterRef TryGetStickerPrinter(IRestaurantSection section, bool flag = false);

        IPrinterRef TryGetReceiptChequePrinter(bool flag = false);
#else
        IPrinterRef TryGetBillPrinter(IRestaurantSection section, bool flag);

        IPrinterRef TryGetDocumentPrinter(IRestaurantSection section, bool flag);

        IPrinterRef TryGetStickerPrinter(IRestaurantSection section, bool flag);

        IPrinterRef TryGetReceiptChequePrinter(bool flag);
#endif

        /// <summary>Prints the document on the printer: a null printer or document gives ArgumentNullException.</summary>
        void Print(IPrinterRef printer, Document document);
    }
}
