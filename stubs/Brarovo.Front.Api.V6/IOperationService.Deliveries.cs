// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (clients, streets, regions and deliveries part).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>The streets deliveries go to, without deleted ones.</summary>

        IReadOnlyList<IRegion> GetRegions();

        IClient GetClientById(Guid clientId);

        IDeliveryOrder GetDeliveryOrderById(Guid orderId);

#if !V7
        IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses();

        /// <summary>Cancels a delivery that is not sent yet, for the given cause.</summary>
        void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause);
#endif
    }
}
