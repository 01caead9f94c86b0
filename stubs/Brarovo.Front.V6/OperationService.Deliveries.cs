// Front stand-in: clients, delivery orders and banquets of API version 6 (or 7), mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IClient GetClientById(Guid clientId)
        {
            return Read(() => new ClientEntity(restaurant.Client(clientId)));
        }

        public IDeliveryOrder GetDeliveryOrderById(Guid deliveryOrderId)
        {
            return Read(() => new DeliveryOrderEntity(restaurant, restaurant.DeliveryOrder(deliveryOrderId)));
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

    }
}
