// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session (clients and delivery orders).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, AddressDto address, DateTime? birthday);

#if V7
        /// <summary>A delivery order of a delivery order type, opened at <paramref name="startTime"/>, to be delivered
        /// by <paramref name="pickedUpTime"/>, cooked in <paramref name="timeSpan"/>. The suites always pass false for
        /// <paramref name="service"/>; what it switches is not shown.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(int deliveryOrderCustomNumber, DateTime startTime, string phone, AddressDto orderAddress,
            DateTime pickedUpTime, IOrderType orderType, IClientStub client, IUser user, TimeSpan timeSpan, bool service);

        /// <summary>As the other form, with the order's id; the suites pass a new id for <paramref name="externalId"/>,
        /// whose meaning is not shown.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(Guid id, Guid externalId, int deliveryOrderCustomNumber, DateTime startTime, string phone, AddressDto orderAddress,
            DateTime pickedUpTime, IOrderType orderType, IClientStub client, IUser user, TimeSpan timeSpan, bool service);
#else
        /// <summary>A delivery order of a delivery order type, opened at <paramref name="openTime"/>, expected at
        /// <paramref name="deliveryExpectedTime"/>, cooked in <paramref name="cookingDuration"/>.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(int number, DateTime openTime, string phone, AddressDto customerAddress,
            DateTime deliveryExpectedTime, IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan cookingDuration);

        /// <summary>As the other form, with the order's id; the suites pass a new id for <paramref name="externalId"/>,
        /// whose meaning is not shown.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(Guid id, Guid externalId, int number, DateTime openTime, string phone, AddressDto customerAddress,
            DateTime deliveryExpectedTime, IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan cookingDuration);
#endif
    }
}
