// Stand-in for the Front's plugin API contract, versions 6 and 7: delivery orders, their cancelling, removing orders
// hidden from reports, users and marketing sources.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IDeliveryOrder GetDeliveryOrderById(Guid orderId);

        IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses();

#if V7
        /// <summary>Cancels a delivery in its first status; needs an open cafe session, no printed items and no payments.
        /// The suites always pass null for <paramref name="comment"/>.</summary>
        void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause, string comment);
#else
        /// <summary>Cancels a delivery in its first status; needs an open cafe session, no printed items and no payments.</summary>
        void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause);
#endif

        /// <summary>Cancels a delivery in its first status and hides its items from the reports; needs the right to
        /// cancel deliveries and no item printed (unless it was deleted without a write-off).</summary>
        void CancelNewDeliveryAndHideItemsFromOlap(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause);

        /// <summary>Deletes an order and hides its items from the reports; no item may be printed (unless it was deleted
        /// without a write-off); a deleted order gives InvalidOperationException.</summary>
        void DeleteOrderAndHideItemsFromOlap(ICredentials credentials, IOrder order);

        IReadOnlyList<IUser> GetUsers();

        IReadOnlyList<IMarketingSource> GetMarketingSources();
    }
}
