// Stand-in for the Front's plugin API contract, version 5: the operation service (printing items and bills).
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        void PrintOrderItems(ICredentials credentials, IOrder order, IReadOnlyList<IOrderRootItem> items);

        /// <summary>Needs at least one item and every item printed, else ConstraintViolationException; afterwards the
        /// order and its items are bill-printed and items can no longer be added, changed or deleted.</summary>
        void PrintBillCheque(ICredentials credentials, IOrder order);
    }
}
