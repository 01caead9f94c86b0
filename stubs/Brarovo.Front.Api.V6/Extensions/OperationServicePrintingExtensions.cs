// Stand-in for the Front's plugin API contract, version 6: printing with the usual choices.
#if !V7
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api.Extensions
{
    public static class OperationServicePrintingExtensions
    {
        /// <summary>Prints the bill cheque on the cheque printer (<see cref="PrinterSelectionMode.Cheque"/>).</summary>
        public static void PrintBillCheque(this IOperationService operationService, ICredentials credentials, IOrder order)
        {
            if (operationService == null)
                throw new System.ArgumentNullException(nameof(operationService));
            operationService.PrintBillCheque(credentials, order, PrinterSelectionMode.Cheque);
        }
    }
}
#endif
