// Front stand-in: delivery orders, cancelling, removing orders hidden from reports, users, marketing sources,
// payments and the cafe session of API version 6 (or 7), mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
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
        public IDeliveryOrder GetDeliveryOrderById(Guid orderId)
        {
            return Read(() =>
            {
                restaurant.Delivery(orderId);
                return new DeliveryOrderEntity(restaurant, restaurant.Order(orderId));
            });
        }

        public IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses()
        {
            return Read(() => restaurant.DeliveryCancelCauses.Select(cause => new NamedEntity(cause)).ToList<IDeliveryCancelCause>());
        }

        public IReadOnlyList<IMarketingSource> GetMarketingSources()
        {
            return Read(() => restaurant.MarketingSources.Select(source => new NamedEntity(source)).ToList<IMarketingSource>());
        }

        public IReadOnlyList<IUser> GetUsers()
        {
            return Read(() => restaurant.Users.Select(user => new UserEntity(user)).ToList<IUser>());
        }

#if V7
        public void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause, string comment)
#else
        public void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause)
#endif
        {
#if !V7
            string comment = null;
#endif
            Change(credentials, user => restaurant.CancelNewDelivery(user, Id(deliveryOrder, nameof(deliveryOrder)),
                cancelCause == null ? (Guid?)null : Id(cancelCause, nameof(cancelCause)), comment));
        }

        public void CancelNewDeliveryAndHideItemsFromOlap(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause)
        {
            Change(credentials, user => restaurant.CancelNewDeliveryAndHideItems(user, Id(deliveryOrder, nameof(deliveryOrder)),
                cancelCause == null ? (Guid?)null : Id(cancelCause, nameof(cancelCause))));
        }

        public void DeleteOrderAndHideItemsFromOlap(ICredentials credentials, IOrder order)
        {
            Change(credentials, user => restaurant.DeleteOrderAndHideItems(user, Id(order, nameof(order))));
        }

        public void AddPreliminaryPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.AddPreliminaryPayment(user, Id(order, nameof(order)), sum, Id(paymentType, nameof(paymentType)), Map.PaymentData(additionalData)));
        }

        public void DeletePreliminaryPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeletePreliminaryPayment(user, Id(order, nameof(order)), Id(paymentItem, nameof(paymentItem))));
        }

        public void ChangePaymentItemSum(decimal sum, decimal? tipsSum, PaymentItemAdditionalData additionalData, IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangePaymentSum(user, Id(order, nameof(order)), Id(paymentItem, nameof(paymentItem)), sum));
        }

    }
}
