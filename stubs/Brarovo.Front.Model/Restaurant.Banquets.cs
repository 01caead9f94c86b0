// Front stand-in: clients created by plugins, the guests an order expects, banquets, and the discounts of an order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public enum ReserveStatus
    {
        New,
        Started,
        Closed,
    }

    /// <summary>A banquet: an order reserved for a client, expected to start at a time.</summary>
    [Serializable]
    public sealed class Reserve
    {
        public Guid Id;
        public Guid OrderId;
        public Guid ClientId;
        public DateTime EstimatedStartTime;
        public int GuestsCount;
        public List<Guid> TableIds = new List<Guid>();
        public ReserveStatus Status;
    }

    [Serializable]
    public sealed class DiscountType
    {
        public Guid Id;
        public string Name;
        /// <summary>The percent taken off the order's sum; negative for an increase.</summary>
        public decimal Percent;
    }

    [Serializable]
    public sealed class Discount
    {
        public Guid Id;
        public Guid DiscountTypeId;
    }

    public sealed partial class State
    {
        public Dictionary<Guid, Reserve> Reserves = new Dictionary<Guid, Reserve>();

        /// <summary>The discounts of each order, by the order's id.</summary>
        public Dictionary<Guid, List<Discount>> Discounts = new Dictionary<Guid, List<Discount>>();
    }

    public sealed partial class Restaurant
    {
        public List<DiscountType> DiscountTypes { get; } = new List<DiscountType>();

        private void SeedDiscounts()
        {
            DiscountTypes.Add(new DiscountType { Id = new Guid("FC134EA0-A49C-49FF-9711-C501F566237F"), Name = "Наценка 60%", Percent = -60 });
        }

        public DiscountType DiscountType(Guid discountTypeId)
        {
            return DiscountTypes.FirstOrDefault(type => type.Id == discountTypeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such discount type.");
        }

        public IReadOnlyList<Discount> Discounts(Guid orderId)
        {
            return State.Discounts.TryGetValue(orderId, out var discounts) ? discounts : new List<Discount>();
        }

        /// <summary>Adds a discount of the type to an order open for changes; an order takes each type once.</summary>
        public Discount AddDiscount(User user, Guid orderId, Guid discountTypeId)
        {
            var type = DiscountType(discountTypeId);
            EditableOrder(orderId);
            Fault.Check(Discounts(orderId).All(discount => discount.DiscountTypeId != type.Id), "The order has this discount already.");
            if (!State.Discounts.TryGetValue(orderId, out var discounts))
                State.Discounts[orderId] = discounts = new List<Discount>();
            var added = new Discount { Id = Guid.NewGuid(), DiscountTypeId = type.Id };
            discounts.Add(added);
            return added;
        }

        public Client CreateClient(User user, Guid clientId, string name, IEnumerable<string> phones, string email, DateTime birthday)
        {
            CheckId(clientId, nameof(clientId));
            Fault.Check(!State.Clients.ContainsKey(clientId), "A client with this id exists.");
            var client = new Client { Id = clientId, Name = name, Email = email, Birthday = birthday };
            if (phones != null)
                client.Phones.AddRange(phones);
            State.Clients.Add(clientId, client);
            return client;
        }

        /// <summary>Sets how many guests an order open for changes expects (at least one); guests are added up to that count.</summary>
        public void ChangeEstimatedGuestsCount(User user, Guid orderId, int count)
        {
            var order = EditableOrder(orderId);
            Fault.Check(count >= 1, "An order expects at least one guest.");
            order.EstimatedGuestsCount = count;
            while (order.Guests.Count < count)
                AddGuest(user, orderId, Guid.NewGuid(), null);
        }

        /// <summary>Makes an open table order a banquet of the client, expected in the future; an order is one banquet at most.</summary>
        public Reserve CreateBanquet(User user, Guid orderId, Guid clientId, DateTime estimatedStartTime)
        {
            user.Demand(Right.CreateBanquet);
            var order = EditableOrder(orderId);
            Client(clientId);
            Fault.Check(estimatedStartTime > DateTime.Now, "A banquet starts in the future.");
            Fault.Check(order.TableIds.Count > 0, "A banquet is held at tables.");
            Fault.Check(State.Reserves.Values.All(reserve => reserve.OrderId != orderId), "The order is a banquet already.");
            var banquet = new Reserve
            {
                Id = Guid.NewGuid(),
                OrderId = orderId,
                ClientId = clientId,
                EstimatedStartTime = estimatedStartTime,
                GuestsCount = order.EstimatedGuestsCount ?? order.Guests.Count,
                TableIds = order.TableIds.ToList(),
            };
            State.Reserves.Add(banquet.Id, banquet);
            return banquet;
        }
    }
}
