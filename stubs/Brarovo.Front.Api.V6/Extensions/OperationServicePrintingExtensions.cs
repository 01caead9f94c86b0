// Stand-in for the Front's plugin API contract, versions 6 and 7: short forms of printing calls.
using System;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api.Extensions
{
    public static class OperationServicePrintingExtensions
    {
        /// <summary>Prints the bill cheque on the default printer.</summary>
        public static void PrintBillCheque(this IOperationService operationService, ICredentials credentials, IOrder order)
        {
            if (operationService == null)
                throw new ArgumentNullException(nameof(operationService));
#if V7
            operationService.PrintBillCheque(credentials, order, PrinterSelectionMode.UseDefaultCashPrinter);
#else
            operationService.PrintBillCheque(credentials, order, PrinterSelectionMode.Cheque);
#endif
        }
    }
}
