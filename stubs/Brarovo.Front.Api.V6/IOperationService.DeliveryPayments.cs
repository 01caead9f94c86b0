// Stand-in for the Front's plugin API contract, versions 6 and 7: payments and prepayments of an order, cafe sessions.
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>A prepayment; it may exceed the order's sum.</summary>
        void AddPreliminaryPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);

        void DeletePreliminaryPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);

        /// <summary>The suites always pass null for <paramref name="tipsSum"/> and <paramref name="additionalData"/>.</summary>
        void ChangePaymentItemSum(decimal sum, decimal? tipsSum, PaymentItemAdditionalData additionalData, IPaymentItem paymentItem, IOrder order, ICredentials credentials);
    }
}
