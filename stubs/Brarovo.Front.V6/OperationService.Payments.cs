// Front stand-in: payment types, payment items, prepayments, paying orders and discounts of API version 6 (or 7), mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IReadOnlyList<IPaymentType> GetPaymentTypes()
        {
            return Read(() => restaurant.PaymentTypes.Select(type => new PaymentTypeEntity(type)).ToList<IPaymentType>());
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

        public void DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            var paymentId = Id(paymentItem, nameof(paymentItem));
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.DeletePayment(user, orderId, paymentId));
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
