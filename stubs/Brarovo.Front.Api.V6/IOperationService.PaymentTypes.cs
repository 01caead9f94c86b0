// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (payment items, discounts and
// banquets part).
using System;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    /// <remarks>
    /// Payment items: a negative sum gives ConstraintViolationException and a sum with more than two decimals
    /// ArgumentOutOfRangeException; an order takes one item per payment type (ConstraintViolationException); a payment
    /// type of documents circulation is never added (EntityUsingException); credit and write-off types check their
    /// additional data (PaymentTypeConfigurationException). PayOrder reports every refusal as
    /// PaymentActionFailedException.
    /// </remarks>
    public partial interface IOperationService
    {
        /// <summary>Deletes a payment item that is not external; one deleted already gives EntityNotFoundException.</summary>
        void DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);
    }
}
