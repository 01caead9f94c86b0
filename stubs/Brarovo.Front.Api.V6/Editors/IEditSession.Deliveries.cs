// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session (deliveries part).
using System;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>
        /// Creates a delivery order of a delivery order type for the client, to be delivered to the address at
        /// <paramref name="deliveryExpectedTime"/>; <paramref name="deliveryManager"/> is the user who takes care of
        /// it. <paramref name="id"/> is the order's id; what <paramref name="originId"/> identifies is not shown by
        /// the suites (they pass a new id), and it is kept as given.
        /// </summary>
        INewDeliveryOrderStub CreateDeliveryOrder(Guid id, Guid originId, int number, DateTime openTime, string phone, AddressDto customerAddress,
            DateTime deliveryExpectedTime, IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan cookingDuration
#if V7
            , bool flag
#endif
            );
    }

    public partial interface ISubmittedEntities
    {
        IDeliveryOrder Get(INewDeliveryOrderStub stub);
    }
}
