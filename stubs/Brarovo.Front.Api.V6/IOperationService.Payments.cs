// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (payments and cafe sessions part).
using System;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IPaymentType GetPaymentTypeById(Guid paymentTypeId);

#if V7
        /// <summary>The suites always pass null for the two string arguments; what they carry is not shown.</summary>
        IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, string additionalData, string additionalInfo, IPaymentType paymentType, IOrder order, ICredentials credentials);
#else
        /// <summary>The suites always pass null for <paramref name="additionalData"/>; what it carries is not shown.</summary>
        IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, string additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);
#endif

#if V7
        /// <summary>Pays and closes the order (see the payments part of the contract). The suites pass null for
        /// <paramref name="value"/> or leave it out; what it carries is not shown.</summary>
        void PayOrder(ICredentials credentials, IOrder order, string value = null);
#else
        void PayOrder(ICredentials credentials, IOrder order);
#endif

        void OpenCafeSession(ICredentials credentials);

        void CloseCafeSession(ICredentials credentials);
    }
}
