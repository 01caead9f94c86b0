// Stand-in for the Front's plugin API contract, version 5: the operation service (payments).
using System;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IPaymentType GetPaymentTypeById(Guid paymentTypeId);

        void AddExternalPaymentItem(decimal sum, bool isProcessed, object additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);

        void PayOrder(ICredentials credentials, IOrder order);
    }
}
