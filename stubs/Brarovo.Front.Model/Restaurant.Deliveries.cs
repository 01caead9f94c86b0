// Front stand-in: delivery orders (client, phone, address, courier or pickup, times, comments, statuses), cancelling
// them, and removing orders and deliveries with their items hidden from the reports.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public enum DeliveryState
    {
        New,
        OnWay,
        Delivered,
        Closed,
        Cancelled,
    }

    [Serializable]
    public sealed class Delivery
    {
        public Guid OrderId;
        public Guid DeliveryId;
        public int? Number;
        /// <summary>Null for a delivery without a client (version 7 takes one).</summary>
        public Guid? ClientId;
        public string Phone;
        public Address Address;
        public Guid? OperatorId;
        public Guid? CourierId;
        public DateTime CreateTime;
        public DateTime ExpectedDeliverTime;
        public TimeSpan? Duration;
        public string Comment;
        public bool HasProblem;
        public string ProblemComment;
        public bool SplitBetweenPersons;
        public Guid? MarketingSourceId;
        public string OriginName;
        public DeliveryState Status;
        public Guid? CancelCauseId;
        public string CancelComment;
    }

    [Serializable]
    public sealed class NamedEntry
    {
        public Guid Id;
        public string Name;
    }

    public sealed partial class State
    {
        public Dictionary<Guid, Delivery> Deliveries = new Dictionary<Guid, Delivery>();

        /// <summary>Orders (deliveries included) removed with their items hidden from the reports.</summary>
        public HashSet<Guid> HiddenFromReports = new HashSet<Guid>();
    }

    public sealed partial class Restaurant
    {
        public const int MaxOriginNameLength = 20;

        public List<NamedEntry> DeliveryCancelCauses { get; } = new List<NamedEntry>();
        public List<NamedEntry> MarketingSources { get; } = new List<NamedEntry>();

        public bool IsDelivery(Order order)
        {
            return State.Deliveries.ContainsKey(order.Id);
        }

        public static bool IsDelivery(ServiceKind kind)
        {
            return kind == ServiceKind.DeliveryByCourier || kind == ServiceKind.DeliveryByClient || kind == ServiceKind.Delivery
                || kind == ServiceKind.CentralizedDelivery;
        }

        public Delivery Delivery(Guid orderId)
        {
            return TryGetOrder(orderId) != null && State.Deliveries.TryGetValue(orderId, out var delivery)
                ? delivery
                : throw new Fault(FaultKind.EntityNotFound, "No such delivery order.");
        }

        /// <summary>The default name of a new guest: "Гость N" with the least N no guest of the order has.</summary>
        public static string DefaultGuestName(Order order)
        {
            var number = 1;
            while (order.Guests.Any(guest => guest.Name == "Гость " + number))
                number++;
            return "Гость " + number;
        }

        public Order CreateDelivery(User user, Guid orderId, Guid deliveryId, int? number, DateTime createTime, string phone, Address address,
            DateTime expectedDeliverTime, Guid? orderTypeId, Guid? clientId, Guid? operatorId, TimeSpan? duration, bool clientRequired = true)
        {
            CheckId(orderId, nameof(orderId));
            CheckId(deliveryId, nameof(deliveryId));
            if (phone == null)
                throw new ArgumentNullException(nameof(phone));
            if (orderTypeId == null)
                throw new ArgumentNullException("orderType");
            if (clientId == null && clientRequired)
                throw new ArgumentNullException("client");
            var type = OrderType(orderTypeId.Value);
            if (type.IsDeleted)
                throw new Fault(FaultKind.EntityUsing, "The order type is deleted.");
            Fault.Check(IsDelivery(type.ServiceKind), "A delivery takes a delivery order type.");
            if (type.ServiceKind == ServiceKind.DeliveryByClient)
                Fault.Check(address == null, "An order the client picks up has no address.");
            else
                Fault.Check(address != null, "A delivery by courier needs an address.");
            if (address != null)
                CheckAddress(address);
            var client = clientId == null ? null : Client(clientId.Value);
            if (operatorId != null)
                Fault.Check(Users.Any(u => u.Id == operatorId), "No such user.");
            Fault.Check(!State.Orders.ContainsKey(orderId), "An order with this id exists.");
            Fault.Check(State.Deliveries.Values.All(d => d.DeliveryId != deliveryId), "A delivery with this id exists.");
            var order = new Order
            {
                Id = orderId,
                Number = ++State.LastOrderNumber,
                WaiterId = user.Id,
                OpenTime = createTime,
                OrderTypeId = type.Id,
            };
            State.Orders.Add(orderId, order);
            State.Deliveries.Add(orderId, new Delivery
            {
                OrderId = orderId,
                DeliveryId = deliveryId,
                Number = number,
                ClientId = client?.Id,
                Phone = phone,
                Address = address,
                OperatorId = operatorId,
                CreateTime = createTime,
                ExpectedDeliverTime = expectedDeliverTime,
                Duration = duration,
            });
            return order;
        }

        /// <summary>What a delivery needs once all changes of its submit are applied: a guest.</summary>
        public void CheckDeliveryComplete(Guid orderId)
        {
            Fault.Check(Order(orderId).Guests.Count > 0, "A delivery order has at least one guest.");
        }

        /// <summary>Runs a change of a delivery that is still open for changes.</summary>
        public void ChangeDelivery(User user, Guid orderId, Action<Delivery> change)
        {
            EditableOrder(orderId);
            change(Delivery(orderId));
        }

        public void ChangeDeliveryPhone(User user, Guid orderId, string phone)
        {
            if (phone == null)
                throw new ArgumentNullException(nameof(phone));
            Fault.Check(NormalizePhone(phone) != null, "Not a phone number: " + phone);
            ChangeDelivery(user, orderId, delivery => delivery.Phone = phone);
        }

        public void ChangeDeliveryAddress(User user, Guid orderId, Address address)
        {
            CheckAddress(address);
            ChangeDelivery(user, orderId, delivery =>
            {
                Fault.Check(OrderType(Order(orderId).OrderTypeId.Value).ServiceKind != ServiceKind.DeliveryByClient, "An order the client picks up has no address.");
                delivery.Address = address;
            });
        }

        public void ChangeDeliveryCourier(User user, Guid orderId, Guid? courierId)
        {
            if (courierId != null)
                Fault.Check(Users.Any(u => u.Id == courierId), "No such user.");
            ChangeDelivery(user, orderId, delivery => delivery.CourierId = courierId);
        }

        public void ChangeDeliveryMarketingSource(User user, Guid orderId, Guid? sourceId)
        {
            if (sourceId != null && MarketingSources.All(source => source.Id != sourceId))
                throw new Fault(FaultKind.EntityNotFound, "No such marketing source.");
            ChangeDelivery(user, orderId, delivery => delivery.MarketingSourceId = sourceId);
        }

        /// <summary>At most 20 characters, and set once: a second change is refused.</summary>
        public void ChangeOrderOriginName(User user, Guid orderId, string originName)
        {
            if (originName == null)
                throw new ArgumentNullException(nameof(originName));
            if (originName.Length == 0 || originName.Length > MaxOriginNameLength)
                throw new ArgumentException("An origin name is 1 to " + MaxOriginNameLength + " characters.", nameof(originName));
            ChangeDelivery(user, orderId, delivery =>
            {
                if (delivery.OriginName != null)
                    throw new InvalidOperationException("The order's origin name is set already.");
                delivery.OriginName = originName;
            });
        }

        /// <summary>
        /// Cancels a delivery in its first status: it needs an open cafe session, no item ever printed, no payment,
        /// and an item on the bill of each guest.
        /// </summary>
        public void CancelNewDelivery(User user, Guid orderId, Guid? causeId, string comment)
        {
            var delivery = CancellableDelivery(orderId, causeId);
            Fault.Check(IsCafeSessionOpen, "A delivery is cancelled in an open cafe session.");
            var order = Order(orderId);
            Fault.Check(order.Items.All(item => !item.IsPrinted), "The delivery has printed items.");
            Fault.Check(Payments(orderId).Count == 0, "The delivery has payments.");
            Fault.Check(order.Guests.All(guest => order.ActiveItems.Any(item => item.GuestId == guest.Id)), "A guest's bill keeps no item.");
            Cancel(order, delivery, causeId.Value, comment);
        }

        /// <summary>
        /// Cancels a delivery in its first status and hides its items from the reports: it needs the right to cancel
        /// deliveries, no printed item unless deleted without a write-off, and no payment but prepayments.
        /// </summary>
        public void CancelNewDeliveryAndHideItems(User user, Guid orderId, Guid? causeId)
        {
            user.Demand(Right.CancelDeliveries);
            var delivery = CancellableDelivery(orderId, causeId);
            var order = Order(orderId);
            CheckRemovableItems(order);
            Fault.Check(Payments(orderId).All(payment => payment.IsPreliminary), "The delivery has payments.");
            Cancel(order, delivery, causeId.Value, null);
            State.HiddenFromReports.Add(orderId);
        }

        private Delivery CancellableDelivery(Guid orderId, Guid? causeId)
        {
            if (causeId == null)
                throw new ArgumentNullException("cancelCause");
            if (DeliveryCancelCauses.All(cause => cause.Id != causeId))
                throw new Fault(FaultKind.EntityNotFound, "No such cancel cause.");
            var delivery = State.Deliveries.TryGetValue(orderId, out var found) ? found : throw new Fault(FaultKind.EntityNotFound, "No such delivery order.");
            if (delivery.Status != DeliveryState.New)
                throw new Fault(FaultKind.CannotCancelNotNewDelivery, "Only a new delivery is cancelled.");
            return delivery;
        }

        private void Cancel(Order order, Delivery delivery, Guid causeId, string comment)
        {
            delivery.Status = DeliveryState.Cancelled;
            delivery.CancelCauseId = causeId;
            delivery.CancelComment = comment;
            order.Status = OrderStatus.Closed;
            order.CloseTime = DateTime.Now;
        }

        /// <summary>An item that was printed stays in the reports unless it was deleted without a write-off.</summary>
        private static void CheckRemovableItems(Order order)
        {
            Fault.Check(order.Items.All(item => !item.IsPrinted || (item.IsDeleted && !item.IsWrittenOff)),
                "The order has printed items, or printed items deleted with a write-off.");
        }

        /// <summary>Deletes a new order and hides its items from the reports; a deleted order gives InvalidOperationException.</summary>
        public void DeleteOrderAndHideItems(User user, Guid orderId)
        {
            if (!State.Orders.TryGetValue(orderId, out var order))
                throw new Fault(FaultKind.EntityNotFound, "No such order.");
            if (order.Status == OrderStatus.Deleted)
                throw new InvalidOperationException("The order is deleted already.");
            if (State.Deliveries.ContainsKey(orderId))
                throw new Fault(FaultKind.EntityUsing, "A delivery is cancelled, not deleted.");
            Fault.Check(order.Status == OrderStatus.New, "Only a new order is deleted.");
            CheckRemovableItems(order);
            order.Status = OrderStatus.Deleted;
            State.HiddenFromReports.Add(orderId);
        }

        private void SeedDeliveries()
        {
            DeliveryCancelCauses.Add(new NamedEntry { Id = new Guid("3A0B5C2D-1E4F-4A6B-8C9D-0E1F2A3B4C5D"), Name = "Долгое ожидание" });
            DeliveryCancelCauses.Add(new NamedEntry { Id = new Guid("7C1D2E3F-4A5B-4C6D-9E8F-1A2B3C4D5E6F"), Name = "Отказ клиента" });
            MarketingSources.Add(new NamedEntry { Id = new Guid("9B8A7C6D-5E4F-4321-8765-43210FEDCBA9"), Name = "Internet" });
            MarketingSources.Add(new NamedEntry { Id = new Guid("1F2E3D4C-5B6A-4978-8695-A4B3C2D1E0F9"), Name = "Радио" });
            OrderTypes.Add(new OrderType { Id = new Guid("C3D4E5F6-A7B8-4C9D-8E0F-112233445566"), Name = "Доставка", ServiceKind = ServiceKind.Delivery });
            OrderTypes.Add(new OrderType { Id = new Guid("D4E5F6A7-B8C9-4D0E-9F10-223344556677"), Name = "Столовая", ServiceKind = ServiceKind.DiningRoom });
            OrderTypes.Add(new OrderType { Id = Guid.NewGuid(), Name = "Доставка централизованная", ServiceKind = ServiceKind.CentralizedDelivery });
            DeliveryCancelCauses.Add(new NamedEntry { Id = Guid.NewGuid(), Name = "Долгое ожидание" });
        }
    }
}

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        private void SeedClientsAndDeliveries()
        {
            SeedClients();
            SeedDeliveries();
        }
    }
}
