// Stand-in for the Front's plugin API contract, versions 6 and 7: which printer a cheque goes to; the member names differ between versions.
namespace Brarovo.Front.Api.Data.Print
{
    public enum PrinterSelectionMode
    {
#if V7
        UseDefaultCashPrinter,
        Default,
        /// <summary>The printer currently chosen.</summary>
        UseCurrent,
#else
        Cheque,
        /// <summary>Asks which printer to use.</summary>
        SelectPrinter,
        /// <summary>Prints on the client's printer, or asks.</summary>
        PrintOnClientOrDisplayDialog,
        UserMode,
#endif
    }
}
