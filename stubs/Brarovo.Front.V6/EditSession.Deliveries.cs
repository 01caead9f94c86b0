// Front stand-in: the edit session of API version 6 (or 7): clients and delivery orders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        /// <summary>For stubs that are not of an order's content: how the submit makes the entity they stand for.</summary>
        public static readonly ConditionalWeakTable<Stub, Func<Restaurant, Snapshot>> Snapshots = new ConditionalWeakTable<Stub, Func<Restaurant, Snapshot>>();

        private Stub Add(Stub stub, Func<Restaurant, Snapshot> snapshot, Action<User> change)
        {
            Snapshots.Add(stub, snapshot);
            return Add(stub, change);
        }

        public INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, AddressDto address, DateTime? birthday)
        {
            return Add(new Stub(null, id), r => new ClientEntity(r.Client(id)), user => restaurant.CreateClientWithAddress(user, id, name,
                phones?.Select(phone => new ClientPhone { Value = phone.PhoneValue, IsMain = phone.IsMain }), Address(address), birthday));
        }

        public static Address Address(AddressDto address)
        {
            return address == null ? null : new Address
            {
                StreetId = address.StreetId,
                RegionId = address.RegionId == Guid.Empty ? (Guid?)null : address.RegionId,
                House = address.House,
                Building = address.Building,
                Flat = address.Flat,
            };
        }

#if V7
        public INewDeliveryOrderStub CreateDeliveryOrder(int deliveryOrderCustomNumber, DateTime startTime, string phone, AddressDto orderAddress,
            DateTime pickedUpTime, IOrderType orderType, IClientStub client, IUser user, TimeSpan timeSpan, bool service)
        {
            return AddDeliveryOrder(Guid.NewGuid(), deliveryOrderCustomNumber, startTime, phone, orderAddress, pickedUpTime, orderType, client, user, timeSpan);
        }

        public INewDeliveryOrderStub CreateDeliveryOrder(Guid id, Guid externalId, int deliveryOrderCustomNumber, DateTime startTime, string phone, AddressDto orderAddress,
            DateTime pickedUpTime, IOrderType orderType, IClientStub client, IUser user, TimeSpan timeSpan, bool service)
        {
            return AddDeliveryOrder(id, deliveryOrderCustomNumber, startTime, phone, orderAddress, pickedUpTime, orderType, client, user, timeSpan);
        }
#else
        public INewDeliveryOrderStub CreateDeliveryOrder(int number, DateTime openTime, string phone, AddressDto customerAddress,
            DateTime deliveryExpectedTime, IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan cookingDuration)
        {
            return AddDeliveryOrder(Guid.NewGuid(), number, openTime, phone, customerAddress, deliveryExpectedTime, orderType, customerId, deliveryManager, cookingDuration);
        }

        public INewDeliveryOrderStub CreateDeliveryOrder(Guid id, Guid externalId, int number, DateTime openTime, string phone, AddressDto customerAddress,
            DateTime deliveryExpectedTime, IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan cookingDuration)
        {
            return AddDeliveryOrder(id, number, openTime, phone, customerAddress, deliveryExpectedTime, orderType, customerId, deliveryManager, cookingDuration);
        }
#endif

        private Stub AddDeliveryOrder(Guid id, int number, DateTime openTime, string phone, AddressDto address,
            DateTime expectedTime, IOrderType orderType, IClientStub client, IUser manager, TimeSpan cookingDuration)
        {
            return Add(new Stub(null, id), r => new DeliveryOrderEntity(r, r.Order(id)), user => restaurant.CreateDeliveryOrder(user, id, number, openTime, phone,
                Address(address), expectedTime, Id(orderType, nameof(orderType)), client == null ? (Guid?)null : Id(client, nameof(client)),
                Id(manager, nameof(manager)), cookingDuration));
        }
    }

    internal sealed partial class Stub : INewClientStub, INewDeliveryOrderStub
    {
    }

    internal sealed partial class SubmittedEntities
    {
        public IDeliveryOrder Get(INewDeliveryOrderStub stub) => (IDeliveryOrder)Get((object)stub);
    }
}
