// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (printing part).
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        void PrintOrderItems(ICredentials credentials, IOrder order, IReadOnlyList<IOrderCookingItem> orderCookingItems);

        /// <summary>Needs every item printed; puts the order in Bill status.</summary>
        void PrintBillCheque(ICredentials credentials, IOrder order, PrinterSelectionMode printerSelectionMode);

        /// <summary>Bills the order without printing a cheque. The suites always pass 30 for <paramref name="value"/>;
        /// what it means is not shown.</summary>
        void BillOrder(ICredentials credentials, IOrder order, int value);
    }
}
