// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (payment items part).
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
#if !V7
        /// <summary>Adds a payment of the given type to the order; <paramref name="additionalData"/> is what that kind of payment needs, or null.</summary>
        void AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);
#endif
    }
}
