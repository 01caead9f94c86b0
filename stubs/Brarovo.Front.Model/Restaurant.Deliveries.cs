// Front stand-in: clients and delivery orders; discounts on orders; moving items between orders and guests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public List<Street> Streets { get; } = new List<Street>();
        public List<Region> Regions { get; } = new List<Region>();
        public List<DiscountType> DiscountTypes { get; } = new List<DiscountType>();

        /// <summary>Where delivery orders stand: a section without tables.</summary>
        public Section DeliverySection { get; } = new Section { Id = Guid.NewGuid(), Name = "Доставка" };

        public Client CreateClient(User user, Guid clientId, string name, IEnumerable<string> phones, string mainPhone, string email, DateTime? birthday)
        {
            CheckId(clientId, nameof(clientId));
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (name.Trim().Length == 0)
                throw new ArgumentOutOfRangeException(nameof(name), "A client's name is not blank.");
            Fault.Check(!State.Clients.ContainsKey(clientId), "A client with this id exists.");
            var client = new Client { Id = clientId, Name = name, Email = email, Birthday = birthday, MainPhone = mainPhone };
            client.Phones.AddRange(phones ?? Enumerable.Empty<string>());
            State.Clients.Add(clientId, client);
            return client;
        }

        public Client Client(Guid clientId)
        {
            return State.Clients.TryGetValue(clientId, out var client) ? client : throw new Fault(FaultKind.EntityNotFound, "No such client.");
        }

        /// <summary>Opens a delivery order: no table, a delivery order type, a client, an address on a known street.</summary>
        public Order CreateDeliveryOrder(User user, Guid orderId, int number, DateTime openTime, string phone, Address address, DateTime expectedTime,
            Guid orderTypeId, Guid clientId, Guid? managerId, TimeSpan cookingDuration)
        {
            CheckId(orderId, nameof(orderId));
            if (address == null)
                throw new ArgumentNullException(nameof(address));
            if (string.IsNullOrWhiteSpace(phone))
                throw new ArgumentOutOfRangeException(nameof(phone), "A delivery order needs a phone.");
            var type = OrderType(orderTypeId);
            if (type.IsDeleted)
                throw new Fault(FaultKind.EntityUsing, "The order type is deleted.");
            Fault.Check(type.ServiceKind != ServiceKind.Common, "A delivery order takes a delivery order type.");
            Fault.Check(Streets.Any(street => street.Id == address.StreetId && !street.IsDeleted), "The address names no active street.");
            if (address.RegionId != null)
                Fault.Check(Regions.Any(region => region.Id == address.RegionId), "The address names no known region.");
            Client(clientId);
            if (managerId != null)
                Fault.Check(Users.Any(u => u.Id == managerId), "No such user.");
            Fault.Check(expectedTime >= openTime, "A delivery is expected after the order opens.");
            Fault.Check(!State.Orders.ContainsKey(orderId), "An order with this id exists.");
            var order = new Order
            {
                Id = orderId,
                Number = number,
                WaiterId = user.Id,
                OpenTime = openTime,
                OrderTypeId = type.Id,
                Delivery = new Delivery
                {
                    ClientId = clientId,
                    Phone = phone,
                    Address = address,
                    ExpectedTime = expectedTime,
                    CookingDuration = cookingDuration,
                    ManagerId = managerId,
                },
            };
            State.LastOrderNumber = Math.Max(State.LastOrderNumber, number);
            State.Orders.Add(orderId, order);
            return order;
        }

        public DiscountType DiscountType(Guid discountTypeId)
        {
            return DiscountTypes.FirstOrDefault(type => type.Id == discountTypeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such discount type.");
        }

        /// <summary>Applies a discount type to an order once.</summary>
        public void AddDiscount(User user, Guid orderId, Guid discountTypeId)
        {
            var order = EditableOrder(orderId);
            var type = DiscountType(discountTypeId);
            Fault.Check(order.Discounts.All(d => d.DiscountTypeId != type.Id), "The order has this discount already.");
            order.Discounts.Add(new AppliedDiscount { Id = Guid.NewGuid(), DiscountTypeId = type.Id, Percent = type.Percent });
        }

        /// <summary>The sum the guests pay: the full sum less the discounts' percents (never below zero).</summary>
        public static decimal ResultSum(Order order)
        {
            var percent = order.Discounts.Sum(d => d.Percent);
            return Math.Max(0, order.FullSum * (100 - percent) / 100);
        }

        /// <summary>Moves an item that is not printed, with its modifiers and components, to a guest of another order.</summary>
        public void MoveItem(User user, Guid sourceOrderId, Guid itemId, Guid destinationOrderId, Guid destinationGuestId)
        {
            Fault.Check(sourceOrderId != destinationOrderId, "The item is in this order already; move it to another guest instead.");
            var source = EditableOrder(sourceOrderId);
            var destination = EditableOrder(destinationOrderId);
            var item = Item(source, itemId);
            Fault.Check(!item.IsPrinted, "A printed item stays in its order.");
            Guest(destination, destinationGuestId);
            source.Items.Remove(item);
            item.GuestId = destinationGuestId;
            destination.Items.Add(item);
        }

        public void MoveItemToGuest(User user, Guid orderId, Guid itemId, Guid guestId)
        {
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Guest(order, guestId);
            item.GuestId = guestId;
        }

        private void SeedDeliveries()
        {
            Streets.Add(new Street { Id = new Guid("83C8AB82-47A7-48A0-9AD9-E2BA111247CE"), Name = "Большая Красная" });
            Streets.Add(new Street { Id = Guid.NewGuid(), Name = "Тестовая улица" });
            DiscountTypes.Add(new DiscountType { Id = new Guid("185CC26E-93D1-4E41-8A8F-67E2BF165921"), Name = "Фиксированная 50%", Percent = 50 });
        }
    }
}
