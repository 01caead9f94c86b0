// Front stand-in: banquets and the estimated guest count of orders, with the checks the Front makes on them.
using System;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public Reserve Banquet(Order order)
        {
            return State.Reserves.Values.FirstOrDefault(reserve => reserve.OrderId == order.Id);
        }

        public Reserve Reserve(Guid reserveId)
        {
            return State.Reserves.TryGetValue(reserveId, out var reserve) ? reserve : throw new Fault(FaultKind.EntityNotFound, "No such reserve.");
        }

        public void ChangeEstimatedGuestsCount(User user, Guid orderId, int count)
        {
            var order = EditableOrder(orderId);
            Fault.Check(count > 0, "An order expects at least one guest.");
            order.EstimatedGuestsCount = count;
        }

        /// <summary>Makes an open order a banquet of a client.</summary>
        public Reserve CreateBanquet(User user, Guid reserveId, Guid orderId, Guid clientId, DateTime estimatedStartTime)
        {
            var order = EditableOrder(orderId);
            Client(clientId);
            Fault.Check(!IsDelivery(order), "A delivery is not a banquet.");
            Fault.Check(Banquet(order) == null, "The order is a banquet already.");
            var reserve = new Reserve { Id = reserveId, OrderId = order.Id, ClientId = clientId, EstimatedStartTime = estimatedStartTime };
            State.Reserves.Add(reserve.Id, reserve);
            return reserve;
        }

        /// <summary>Starts a banquet: its order is served from now on by <paramref name="waiterId"/>.</summary>
        public void StartBanquet(User user, Guid reserveId, Guid waiterId)
        {
            var reserve = Reserve(reserveId);
            var waiter = User(waiterId);
            Fault.Check(reserve.OrderId != null, "A reserve without an order is not started as a banquet.");
            Fault.Check(!reserve.IsStarted, "The banquet has started already.");
            var order = EditableOrder(reserve.OrderId.Value);
            reserve.IsStarted = true;
            reserve.StartTime = DateTime.Now;
            order.WaiterId = waiter.Id;
        }
    }
}
