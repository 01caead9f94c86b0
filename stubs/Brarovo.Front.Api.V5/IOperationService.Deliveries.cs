// Stand-in for the Front's plugin API contract, version 5: the operation service (delivery orders, clients, users, streets).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IClient GetClientById(Guid clientId);

        IDeliveryOrder GetDeliveryOrderById(Guid orderId);

        IReadOnlyList<IUser> GetUsers();

        IReadOnlyList<IMarketingSource> GetMarketingSources();

        IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses();

        /// <summary>A delivery with an item ever printed, with a payment, or without an open cafe session gives
        /// ConstraintViolationException.</summary>
        void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause);

        IRemovalType GetRemovalTypeById(Guid removalTypeId);

        IReadOnlyList<IStreet> GetAllStreets();

        /// <summary>Guid.Empty gives ArgumentOutOfRangeException.</summary>
        IStreet CreateStreet(Guid id, string name, ICity city, ICredentials credentials);
    }
}
