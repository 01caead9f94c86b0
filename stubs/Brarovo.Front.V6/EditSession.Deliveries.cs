// Front stand-in: the edit session of API version 6 (or 7), deliveries part.
using System;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class Stub : INewDeliveryOrderStub
    {
    }

    internal sealed partial class EditSession
    {
        public INewDeliveryOrderStub CreateDeliveryOrder(Guid id, Guid originId, int number, DateTime openTime, string phone, AddressDto customerAddress,
            DateTime deliveryExpectedTime, IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan cookingDuration
#if V7
            , bool flag
#endif
            )
        {
            var address = customerAddress == null ? null : new Address
            {
                StreetId = customerAddress.StreetId,
                RegionId = customerAddress.RegionId,
                House = customerAddress.House,
                Flat = customerAddress.Flat,
            };
            return Add(new Stub(null, id), user => restaurant.CreateDeliveryOrder(user, id, originId, number, openTime, phone, address,
                deliveryExpectedTime, Id(orderType, nameof(orderType)), Id(customerId, nameof(customerId)),
                deliveryManager == null ? (Guid?)null : Id(deliveryManager, nameof(deliveryManager)), cookingDuration));
        }
    }

    internal sealed partial class SubmittedEntities
    {
        public IDeliveryOrder Get(INewDeliveryOrderStub stub) => (IDeliveryOrder)Get((object)stub);
    }
}
