// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (clients, regions and deliveries part).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IReadOnlyList<IRegion> GetRegions();

        IClient GetClientById(Guid clientId);

        IDeliveryOrder GetDeliveryOrderById(Guid deliveryOrderId);

        IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses();

        /// <summary>Cancels a delivery that is still new (ConstraintViolationException otherwise) for the cause; the
        /// order is closed.</summary>
#if V7
        /// <remarks>The suites always pass null for <paramref name="comment"/>.</remarks>
        void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause, string comment);
#else
        void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause);
#endif
    }
}
