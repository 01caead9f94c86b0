// Stand-in for the Front's plugin API contract, versions 6 and 7: payments and prepayments of an order, cafe sessions.
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        void AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);

        /// <summary>A prepayment; it may exceed the order's sum.</summary>
        void AddPreliminaryPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);

        void DeletePreliminaryPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);

        /// <summary>The suites always pass null for <paramref name="tipsSum"/> and <paramref name="additionalData"/>.</summary>
        void ChangePaymentItemSum(decimal sum, decimal? tipsSum, PaymentItemAdditionalData additionalData, IPaymentItem paymentItem, IOrder order, ICredentials credentials);

#if V7
        /// <summary>Processes a prepayment (a preliminary or external payment); needs an open cafe session.
        /// The suites always pass null for the two string arguments.</summary>
        void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem, string additionalData, string additionalInfo);
#else
        /// <summary>Processes a prepayment (a preliminary or external payment); needs an open cafe session.
        /// The suites always pass null for <paramref name="additionalData"/>.</summary>
        void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem, string additionalData);
#endif

        bool IsAllCafeSessionsOpen();
    }
}
