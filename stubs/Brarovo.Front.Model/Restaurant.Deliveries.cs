// Front stand-in: clients, streets and delivery orders (an order without tables, of a delivery order type).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class Client
    {
        public Guid Id;
        public string Name;
        public string Surname;
        public string Email;
        public DateTime? Birthday;
        public List<string> Phones = new List<string>();
    }

    [Serializable]
    public sealed class Street
    {
        public Guid Id;
        public string Name;
    }

    [Serializable]
    public sealed class DeliveryCancelCause
    {
        public Guid Id;
        public string Name;
    }

    [Serializable]
    public sealed class Address
    {
        public Guid StreetId;
        public Guid RegionId;
        public string House;
        public string Flat;
    }

    public enum DeliveryStatus
    {
        New,
        Cancelled,
    }

    /// <summary>What a delivery adds to its order (kept under the order's id).</summary>
    [Serializable]
    public sealed class Delivery
    {
        public Guid OrderId;
        public Guid OriginId;
        public int Number;
        public string Phone;
        public Address Address;
        public DateTime ExpectedTime;
        public Guid ClientId;
        public Guid? DeliveryManagerId;
        public TimeSpan CookingDuration;
        public DeliveryStatus Status;
        public Guid? CancelCauseId;
        public string CancelComment;
    }

    public sealed partial class State
    {
        public Dictionary<Guid, Client> Clients = new Dictionary<Guid, Client>();
        public Dictionary<Guid, Delivery> Deliveries = new Dictionary<Guid, Delivery>();
    }

    public sealed partial class Restaurant
    {
        public List<Street> Streets { get; } = new List<Street>();
        public List<DeliveryCancelCause> DeliveryCancelCauses { get; } = new List<DeliveryCancelCause>();

        private void SeedDeliveries()
        {
            Streets.Add(new Street { Id = new Guid("83C8AB82-47A7-48A0-9AD9-E2BA111247CE"), Name = "Большая Красная" });
            Streets.Add(new Street { Id = Guid.NewGuid(), Name = "Тестовая улица" });
            var trofimov = new Client { Id = new Guid("65B8855B-36F4-4C19-BEE0-582ABC718CEE"), Name = "Петр Сергеевич", Surname = "Трофимов" };
            trofimov.Phones.AddRange(new[] { "+71231237979", "+712312390987" });
            State.Clients.Add(trofimov.Id, trofimov);
            DeliveryCancelCauses.Add(new DeliveryCancelCause { Id = Guid.NewGuid(), Name = "Отказ клиента" });
            DeliveryCancelCauses.Add(new DeliveryCancelCause { Id = Guid.NewGuid(), Name = "Долгое ожидание" });
            OrderTypes.Add(new OrderType { Id = Guid.NewGuid(), Name = "Доставка централизованная", ServiceKind = ServiceKind.CentralizedDelivery });
        }

        public Client Client(Guid clientId)
        {
            return State.Clients.TryGetValue(clientId, out var client) ? client : throw new Fault(FaultKind.EntityNotFound, "No such client.");
        }

        public Delivery Delivery(Guid orderId)
        {
            Order(orderId);
            return State.Deliveries.TryGetValue(orderId, out var delivery) ? delivery : throw new Fault(FaultKind.EntityNotFound, "No such delivery order.");
        }

        public Order CreateDeliveryOrder(User user, Guid orderId, Guid originId, int number, DateTime openTime, string phone, Address address,
            DateTime expectedTime, Guid orderTypeId, Guid clientId, Guid? deliveryManagerId, TimeSpan cookingDuration)
        {
            CheckId(orderId, nameof(orderId));
            if (phone == null)
                throw new ArgumentNullException(nameof(phone));
            if (address == null)
                throw new ArgumentNullException(nameof(address));
            Fault.Check(!State.Orders.ContainsKey(orderId), "An order with this id exists.");
            var type = OrderType(orderTypeId);
            if (type.IsDeleted)
                throw new Fault(FaultKind.EntityUsing, "The order type is deleted.");
            Fault.Check(type.ServiceKind != ServiceKind.Common, "A delivery order takes a delivery order type.");
            Client(clientId);
            if (Streets.All(street => street.Id != address.StreetId))
                throw new Fault(FaultKind.EntityNotFound, "No such street.");
            if (deliveryManagerId != null)
                User(deliveryManagerId.Value);
            Fault.Check(cookingDuration >= TimeSpan.Zero, "The cooking duration is negative.");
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
                OriginId = originId,
                Number = number,
                Phone = phone,
                Address = address,
                ExpectedTime = expectedTime,
                ClientId = clientId,
                DeliveryManagerId = deliveryManagerId,
                CookingDuration = cookingDuration,
            });
            return order;
        }

        /// <summary>Cancels a delivery that is new and whose order is still open; the order is closed.</summary>
        public void CancelNewDelivery(User user, Guid orderId, Guid cancelCauseId, string comment)
        {
            user.Demand(Right.CancelDelivery);
            var delivery = Delivery(orderId);
            var order = Order(orderId);
            if (DeliveryCancelCauses.All(cause => cause.Id != cancelCauseId))
                throw new Fault(FaultKind.EntityNotFound, "No such delivery cancel cause.");
            Fault.Check(delivery.Status == DeliveryStatus.New, "The delivery is not new.");
            Fault.Check(order.Status == OrderStatus.New || order.Status == OrderStatus.Bill, "The delivery order is closed.");
            delivery.Status = DeliveryStatus.Cancelled;
            delivery.CancelCauseId = cancelCauseId;
            delivery.CancelComment = comment;
            order.Status = OrderStatus.Closed;
            order.CloseTime = DateTime.Now;
        }
    }
}
