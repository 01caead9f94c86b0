// Front stand-in: cooking groups, runs of neighbouring unprinted items of one guest that the kitchen cooks together.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>Groups the items, which must be neighbours among their guest's items and in no group yet.</summary>
        public void GroupCookingItems(User user, Guid orderId, IList<Guid> itemIds)
        {
            var order = EditableOrder(orderId);
            var items = GroupableItems(order, itemIds);
            Fault.Check(items.All(item => !State.CookingGroups.ContainsKey(item.Id)), "An item is in a cooking group already.");
            var guestItems = order.ActiveItems.Where(item => item.GuestId == items[0].GuestId).ToList();
            var positions = items.Select(item => guestItems.IndexOf(item)).ToList();
            Fault.Check(positions.Max() - positions.Min() == positions.Count - 1, "The items are not neighbours.");
            var groupId = Guid.NewGuid();
            items.ForEach(item => State.CookingGroups[item.Id] = groupId);
        }

        /// <summary>Breaks up a cooking group; the items must be the whole group.</summary>
        public void UngroupCookingItems(User user, Guid orderId, IList<Guid> itemIds)
        {
            var order = EditableOrder(orderId);
            var items = GroupableItems(order, itemIds);
            var groupIds = items.Select(item => State.CookingGroups.TryGetValue(item.Id, out var id) ? id : (Guid?)null).Distinct().ToList();
            if (groupIds.Count != 1 || groupIds[0] == null)
                throw new ArgumentException("The items are not of one cooking group.", nameof(itemIds));
            if (CookingGroups(order).Single(group => State.CookingGroups[group[0].Id] == groupIds[0]).Count != items.Count)
                throw new ArgumentException("The items are not a whole cooking group.", nameof(itemIds));
            items.ForEach(item => State.CookingGroups.Remove(item.Id));
        }

        /// <summary>The order's cooking groups, each with its items in the order's order.</summary>
        public List<List<OrderItem>> CookingGroups(Order order)
        {
            return order.ActiveItems.Where(item => State.CookingGroups.ContainsKey(item.Id))
                .GroupBy(item => State.CookingGroups[item.Id])
                .Select(group => group.ToList())
                .ToList();
        }

        /// <summary>Two or more distinct unprinted items of the order, all of one guest.</summary>
        private List<OrderItem> GroupableItems(Order order, IList<Guid> itemIds)
        {
            if (itemIds.Count < 2)
                throw new ArgumentException("A cooking group has two items or more.", nameof(itemIds));
            if (itemIds.Distinct().Count() != itemIds.Count)
                throw new ArgumentException("An item is listed twice.", nameof(itemIds));
            var items = itemIds.Select(id => Item(order, id)).ToList();
            if (items.Any(item => item.IsPrinted))
                throw new ArgumentException("The cooking group of a printed item cannot change.", nameof(itemIds));
            if (items.Select(item => item.GuestId).Distinct().Count() != 1)
                throw new ArgumentException("The items are of different guests.", nameof(itemIds));
            return items;
        }
    }
}
