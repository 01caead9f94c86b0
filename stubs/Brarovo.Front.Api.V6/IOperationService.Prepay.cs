// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (payment types and prepayments part).
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IReadOnlyList<IPaymentType> GetPaymentTypes();

        /// <summary>Deletes an external payment item from an order (not one that is processed as a prepayment).</summary>
        void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);

        /// <summary>
        /// Processes an external payment item of the order as a prepayment: a payment item that is not the order's
        /// gives ArgumentException, one that is not external ConstraintViolationException, a user without the right
        /// PermissionDeniedException; the cafe session must be open. <paramref name="chequeInfo"/> (null for none)
        /// asks for a receipt.
        /// </summary>
#if V7
        /// <remarks>The suites always pass null for <paramref name="value"/>; what it carries is not shown.</remarks>
        void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem, ChequeAdditionalInfo chequeInfo, string value);
#else
        void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem, ChequeAdditionalInfo chequeInfo);
#endif
    }
}
