// Front stand-in: the operation service of API version 5, delivery orders, clients, users, removal types and streets.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Security;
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

        public IDeliveryOrder GetDeliveryOrderById(Guid orderId)
        {
            return Read(() =>
            {
                restaurant.Delivery(orderId);
                return new DeliveryOrderEntity(restaurant, restaurant.Order(orderId));
            });
        }

        public IReadOnlyList<IUser> GetUsers()
        {
            return Read(() => restaurant.Users.Select(user => new UserEntity(user)).ToList<IUser>());
        }

        public IReadOnlyList<IMarketingSource> GetMarketingSources()
        {
            return Read(() => restaurant.MarketingSources.Select(source => new NamedEntity(source)).ToList<IMarketingSource>());
        }

        public IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses()
        {
            return Read(() => restaurant.DeliveryCancelCauses.Select(cause => new NamedEntity(cause)).ToList<IDeliveryCancelCause>());
        }

        public void CancelNewDelivery(ICredentials credentials, IDeliveryOrder deliveryOrder, IDeliveryCancelCause cancelCause)
        {
            Change(credentials, user => restaurant.CancelNewDelivery(user, Id(deliveryOrder, nameof(deliveryOrder)),
                cancelCause == null ? (Guid?)null : Id(cancelCause, nameof(cancelCause)), null));
        }

        public IRemovalType GetRemovalTypeById(Guid removalTypeId)
        {
            return Read(() => new RemovalTypeEntity(restaurant.RemovalTypes.FirstOrDefault(type => type.Id == removalTypeId)
                ?? throw new Fault(FaultKind.EntityNotFound, "No such removal type.")));
        }

        public IReadOnlyList<IStreet> GetAllStreets()
        {
            return Read(() => restaurant.State.Streets.Select(street => new StreetEntity(restaurant, street)).ToList<IStreet>());
        }

        public IStreet CreateStreet(Guid id, string name, ICity city, ICredentials credentials)
        {
            var user = User(credentials);
            var cityId = Id(city, nameof(city));
            return restaurant.Submit(() => new StreetEntity(restaurant, restaurant.CreateStreet(user, id, name, cityId)));
        }
    }
}
