// Front stand-in: orders listed and handed to another waiter, with the checks the Front makes on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public User User(Guid userId)
        {
            return Users.FirstOrDefault(user => user.Id == userId) ?? throw new Fault(FaultKind.EntityNotFound, "No such user.");
        }

        /// <summary>The orders, oldest first.</summary>
        public IEnumerable<Order> ListOrders(bool includeDeleted, bool includeClosed)
        {
            return State.Orders.Values
                .Where(order => (includeDeleted || order.Status != OrderStatus.Deleted) && (includeClosed || order.Status != OrderStatus.Closed))
                .OrderBy(order => order.Number);
        }

        /// <summary>Hands an order to another waiter: not a deleted or closed order, not a delivery (it has no waiter
        /// of its own), not a banquet before it starts.</summary>
        public void ChangeWaiter(User user, Guid orderId, Guid waiterId)
        {
            var order = State.Orders.TryGetValue(orderId, out var found) ? found : throw new Fault(FaultKind.EntityNotFound, "No such order.");
            var waiter = User(waiterId);
            if (IsDelivery(order))
                throw new NotSupportedException("A delivery order is not handed to a waiter.");
            Fault.Check(order.Status != OrderStatus.Deleted, "The order is deleted.");
            Fault.Check(order.Status != OrderStatus.Closed, "The order is closed.");
            var banquet = ReserveOfOrder(order.Id);
            if (banquet != null && banquet.IsBanquet && banquet.Status != ReserveStatus.Started)
                throw new InvalidOperationException("The banquet has not started; its waiter is changed once it starts.");
            order.WaiterId = waiter.Id;
        }
    }
}
