// Front stand-in: clients, streets and delivery orders, with the checks the Front makes on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public List<Region> Regions { get; } = new List<Region>();

        public List<DeliveryCancelCause> DeliveryCancelCauses { get; } = new List<DeliveryCancelCause>
        {
            new DeliveryCancelCause { Id = Guid.NewGuid(), Name = "Отказ клиента" },
        };

        /// <summary>The clients of the environment (EnvironmentSpecificValues).</summary>
        private void SeedClients()
        {
            var trofimov = new Client { Id = new Guid("65B8855B-36F4-4C19-BEE0-582ABC718CEE"), Name = "Петр Сергеевич", Surname = "Трофимов", Email = "petr_stud@test.com" };
            trofimov.Phones.Add(new ClientPhone { Value = "+71231237979", IsMain = true });
            trofimov.Phones.Add(new ClientPhone { Value = "+712312390987" });
            State.Clients.Add(trofimov.Id, trofimov);
        }

        public bool IsDelivery(Order order)
        {
            return State.Deliveries.ContainsKey(order.Id);
        }

        public Client CreateClientWithAddress(User user, Guid id, string name, IEnumerable<ClientPhone> phones, Address address, DateTime? birthday)
        {
            CheckId(id, nameof(id));
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            Fault.Check(name.Trim().Length > 0, "A client has a name.");
            Fault.Check(!State.Clients.ContainsKey(id), "A client with this id exists.");
            if (address != null)
                CheckAddress(address);
            var client = new Client { Id = id, Name = name, Address = address, Birthday = birthday };
            client.Phones.AddRange(phones ?? Enumerable.Empty<ClientPhone>());
            State.Clients.Add(id, client);
            return client;
        }

        private void CheckAddress(Address address)
        {
            Fault.Check(State.Streets.Any(street => street.Id == address.StreetId && !street.IsDeleted), "No such street.");
            Fault.Check(address.RegionId == null || Regions.Any(region => region.Id == address.RegionId), "No such region.");
            Fault.Check(!string.IsNullOrWhiteSpace(address.House), "An address has a house.");
        }

        public Order DeliveryOrder(Guid orderId)
        {
            var order = Order(orderId);
            return IsDelivery(order) ? order : throw new Fault(FaultKind.EntityNotFound, "No such delivery order.");
        }

        /// <summary>Cancels a delivery that is new and whose order is still open, for a cause; the order is closed.</summary>
        public void CancelNewDelivery(User user, Guid orderId, Guid causeId, string comment)
        {
            user.Demand(Right.CancelDelivery);
            var order = DeliveryOrder(orderId);
            var cause = DeliveryCancelCauses.FirstOrDefault(c => c.Id == causeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such cancel cause.");
            var delivery = State.Deliveries[order.Id];
            Fault.Check(delivery.CancelCauseId == null, "The delivery is not new.");
            Fault.Check(order.Status == OrderStatus.New || order.Status == OrderStatus.Bill, "The delivery order is closed.");
            delivery.CancelCauseId = cause.Id;
            delivery.CancelComment = comment;
            order.Status = OrderStatus.Closed;
            order.CloseTime = DateTime.Now;
        }

        private void SeedDeliveries()
        {
            DeliveryCancelCauses.Add(new DeliveryCancelCause { Id = Guid.NewGuid(), Name = "Долгое ожидание" });
            OrderTypes.Add(new OrderType { Id = Guid.NewGuid(), Name = "Доставка централизованная", ServiceKind = ServiceKind.CentralizedDelivery });
        }

        /// <summary>A delivery order: no tables, a delivery order type; a courier delivery needs an address.</summary>
        public Order CreateDeliveryOrder(User user, Guid orderId, int number, DateTime openTime, string phone, Address address,
            DateTime expectedTime, Guid orderTypeId, Guid? clientId, Guid managerId, TimeSpan cookingDuration)
        {
            CheckId(orderId, nameof(orderId));
            Fault.Check(!State.Orders.ContainsKey(orderId), "An order with this id exists.");
            var type = OrderType(orderTypeId);
            if (type.IsDeleted)
                throw new Fault(FaultKind.EntityUsing, "The order type is deleted.");
            Fault.Check(type.ServiceKind != ServiceKind.Common, "A delivery order takes a delivery order type.");
            Fault.Check(type.ServiceKind != ServiceKind.DeliveryByCourier || address != null, "A courier delivery needs an address.");
            if (address != null)
                CheckAddress(address);
            if (clientId != null)
                Client(clientId.Value);
            Fault.Check(Users.Any(u => u.Id == managerId), "No such user.");
            var order = new Order
            {
                Id = orderId,
                Number = ++State.LastOrderNumber,
                WaiterId = user.Id,
                OpenTime = openTime,
                OrderTypeId = type.Id,
            };
            State.Orders.Add(orderId, order);
            State.Deliveries.Add(orderId, new Delivery
            {
                OrderId = orderId,
                Number = number,
                Phone = phone,
                Address = address,
                ExpectedTime = expectedTime,
                ClientId = clientId,
                ManagerId = managerId,
                CookingDuration = cookingDuration,
            });
            return order;
        }
    }
}
