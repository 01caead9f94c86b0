// Front stand-in: cafe sessions, personal sessions, users, deliveries and payments of API version 6 (or 7),
// mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public bool IsAllCafeSessionsOpen()
        {
            return Read(() => restaurant.IsCafeSessionOpen);
        }

        public void OpenCafeSession(ICredentials credentials)
        {
            Change(credentials, user => restaurant.OpenCafeSession(user));
        }

        public void CloseCafeSession(ICredentials credentials)
        {
            Change(credentials, user => restaurant.CloseCafeSession(user));
        }

#if V7
        public void OpenPersonalSession(ICredentials credentials, string value, string otherValue)
        {
            Change(credentials, user => restaurant.OpenPersonalSession(user));
        }

        public void ClosePersonalSession(ICredentials credentials, string value)
        {
            Change(credentials, user => restaurant.ClosePersonalSession(user));
        }

        public void ChangeOrderWaiter(IOrder order, IUser waiter, ICredentials credentials)
        {
            var orderId = Id(order, nameof(order));
            var waiterId = Id(waiter, nameof(waiter));
            Change(credentials, user => restaurant.ChangeOrderWaiter(user, orderId, waiterId));
        }
#endif

        public IUser GetUserById(Guid userId)
        {
            return Read(() => new UserEntity(restaurant.User(userId)));
        }

        public IReadOnlyList<IUser> GetUsers()
        {
            return Read(() => restaurant.Users.Select(user => new UserEntity(user)).ToList<IUser>());
        }

        public IClient GetClientById(Guid clientId)
        {
            return Read(() => new ClientEntity(restaurant.Client(clientId)));
        }

        public IDeliveryOrder GetDeliveryOrderById(Guid deliveryOrderId)
        {
            return Read(() =>
            {
                restaurant.Delivery(deliveryOrderId);
                return new DeliveryOrderEntity(restaurant, restaurant.Order(deliveryOrderId));
            });
        }

        public IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses()
        {
            return Read(() => restaurant.DeliveryCancelCauses.Select(cause => new DeliveryCancelCauseEntity(cause)).ToList<IDeliveryCancelCause>());
        }

#if V7
        public void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause, string comment)
#else
        public void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause)
#endif
        {
            var orderId = Id(deliveryOrder, nameof(deliveryOrder));
            var causeId = Id(cancelCause, nameof(cancelCause));
#if !V7
            string comment = null;
#endif
            Change(credentials, user => restaurant.CancelNewDelivery(user, orderId, causeId, comment));
        }

        public IPaymentType GetPaymentTypeById(Guid paymentTypeId)
        {
            return Read(() => new PaymentTypeEntity(restaurant.PaymentType(paymentTypeId)));
        }

        public IPaymentItem AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            var orderId = Id(order, nameof(order));
            var paymentTypeId = Id(paymentType, nameof(paymentType));
            var user = User(credentials);
            return restaurant.Submit(() => new PaymentItemEntity(restaurant,
                restaurant.AddPayment(user, orderId, Guid.NewGuid(), sum, paymentTypeId, false, Map.PaymentData(additionalData))));
        }

#if V7
        public IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, string additionalData, string additionalInfo, IPaymentType paymentType, IOrder order, ICredentials credentials)
#else
        public IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, string additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials)
#endif
        {
            var orderId = Id(order, nameof(order));
            var paymentTypeId = Id(paymentType, nameof(paymentType));
            var user = User(credentials);
            return restaurant.Submit(() => new PaymentItemEntity(restaurant,
                restaurant.AddPayment(user, orderId, Guid.NewGuid(), sum, paymentTypeId, isProcessed,
                    additionalData == null ? null : new PaymentData { CardNumber = additionalData }, isExternal: true)));
        }

#if V7
        public void PayOrder(ICredentials credentials, IOrder order, string value)
#else
        public void PayOrder(ICredentials credentials, IOrder order)
#endif
        {
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.PayOrder(user, orderId));
        }
    }
}

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IReadOnlyList<IPaymentType> GetPaymentTypes()
        {
            return Read(() => restaurant.PaymentTypes.Select(type => new PaymentTypeEntity(type)).ToList<IPaymentType>());
        }

        public void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            var paymentId = Id(paymentItem, nameof(paymentItem));
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.DeleteExternalPayment(user, orderId, paymentId));
        }

#if V7
        public void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem, ChequeAdditionalInfo chequeInfo, string value)
#else
        public void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem, ChequeAdditionalInfo chequeInfo)
#endif
        {
            var user = User(credentials);
            var orderId = Id(order, nameof(order));
            var paymentId = Id(paymentItem, nameof(paymentItem));
            restaurant.Submit(() => restaurant.ProcessPrepay(user, orderId, paymentId, chequeInfo?.NeedReceipt ?? false, chequeInfo?.Email));
        }
    }
}

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            var paymentId = Id(paymentItem, nameof(paymentItem));
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.DeletePayment(user, orderId, paymentId));
        }

        public IUser GetUser(ICredentials credentials)
        {
            return new UserEntity(User(credentials));
        }

        public IDiscountType GetDiscountTypeById(Guid discountTypeId)
        {
            return Read(() => DiscountTypeEntity.Of(restaurant.DiscountType(discountTypeId)));
        }

        public void ChangeEstimatedOrderGuestsCount(int count, IOrder order, ICredentials credentials)
        {
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.ChangeEstimatedGuestsCount(user, orderId, count));
        }

        public IReserve CreateBanquet(DateTime estimatedStartTime, IClient client, IOrder order, ICredentials credentials)
        {
            var clientId = Id(client, nameof(client));
            var orderId = Id(order, nameof(order));
            var user = User(credentials);
            return restaurant.Submit(() => new ReserveEntity(restaurant.CreateBanquet(user, orderId, clientId, estimatedStartTime)));
        }
    }
}
