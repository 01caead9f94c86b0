// Front stand-in: payment types, payment items, paying orders, users, discount types and banquets of API version 5,
// mapped onto the restaurant (its payment rules are the ones versions 6 and 7 use).
using System;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IPaymentType GetPaymentTypeById(Guid paymentTypeId)
        {
            return Read(() => new PaymentTypeEntity(restaurant.PaymentType(paymentTypeId)));
        }

        public IPaymentItem AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            var orderId = Id(order, nameof(order));
            var paymentTypeId = Id(paymentType, nameof(paymentType));
            var user = User(credentials);
            return restaurant.Submit(() => new PaymentItemEntity(
                restaurant.AddPayment(user, orderId, Guid.NewGuid(), sum, paymentTypeId, false, Map.PaymentData(additionalData))));
        }

        public void DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            var paymentId = Id(paymentItem, nameof(paymentItem));
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.DeletePayment(user, orderId, paymentId));
        }

        public IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, object additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            var orderId = Id(order, nameof(order));
            var paymentTypeId = Id(paymentType, nameof(paymentType));
            var user = User(credentials);
            var data = additionalData == null ? null : new PaymentData { CardNumber = additionalData.ToString() };
            return restaurant.Submit(() => new PaymentItemEntity(
                restaurant.AddPayment(user, orderId, Guid.NewGuid(), sum, paymentTypeId, isProcessed, data, isExternal: true)));
        }

        public void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            var paymentId = Id(paymentItem, nameof(paymentItem));
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.DeleteExternalPayment(user, orderId, paymentId));
        }

        public void AddPreliminaryPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.AddPreliminaryPayment(user, Id(order, nameof(order)), sum, Id(paymentType, nameof(paymentType)), Map.PaymentData(additionalData)));
        }

        public void PayOrder(ICredentials credentials, IOrder order)
        {
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.PayOrder(user, orderId));
        }

        public IUser GetUserById(Guid userId)
        {
            return Read(() => new UserEntity(restaurant.User(userId)));
        }
    }
}
