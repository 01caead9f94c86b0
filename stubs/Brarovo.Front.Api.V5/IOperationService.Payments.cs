// Stand-in for the Front's plugin API contract, version 5: the operation service (payments).
using System;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IPaymentType GetPaymentTypeById(Guid paymentTypeId);

        /// <summary>Adds a payment item; additional data is what the payment type needs (card, counteragent,
        /// write-off reason). A negative sum or a second item of one type gives ConstraintViolationException, a user
        /// without the right PermissionDeniedException, settings of the type that refuse it
        /// PaymentTypeConfigurationException.</summary>
        IPaymentItem AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);

        /// <summary>Deletes a payment item that is not external (external ones give ConstraintViolationException); an
        /// item no longer on the order gives EntityNotFoundException.</summary>
        void DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);

        /// <summary>Adds a payment item that an external processor took (processed) or will take; additional data is
        /// the card's number as text, or null.</summary>
        IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, object additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);

        void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);

        /// <summary>Adds a preliminary payment, which only a banquet's order takes (else ConstraintViolationException).</summary>
        void AddPreliminaryPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);

        /// <summary>Closes the order with its payments; any refusal gives PaymentActionFailedException.</summary>
        void PayOrder(ICredentials credentials, IOrder order);

        IUser GetUserById(Guid userId);
    }
}
