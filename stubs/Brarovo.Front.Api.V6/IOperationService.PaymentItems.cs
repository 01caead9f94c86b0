// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (payment items part).
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    /// <remarks>
    /// An order is paid by payment items of payment types; PayOrder closes it when the cafe session is open and its
    /// payments cover its sum (ConstraintViolationException otherwise).
    /// </remarks>
    public partial interface IOperationService
    {
        /// <summary>Adds a payment of <paramref name="sum"/> to an order that is not closed; some payment types take
        /// <paramref name="additionalData"/> (null for none).</summary>
        IPaymentItem AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);
    }
}
