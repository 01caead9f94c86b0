// Front stand-in: printing items, deleting printed items and modifiers with a removal type, cancelling bills,
// with the checks the Front makes on them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public const int MaxRemovalCommentLength = 255;

        /// <summary>The items to print: at least one; an unknown item is not found, a deleted one cannot be printed.</summary>
        private static List<OrderItem> PrintableItems(Order order, IEnumerable<Guid> itemIds)
        {
            var items = itemIds.Select(id => order.Item(id) ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such item.")).ToList();
            if (items.Count == 0)
                throw new ArgumentException("No items to print.", nameof(itemIds));
            Fault.Check(items.All(item => !item.IsDeleted), "A deleted item cannot be printed.");
            return items;
        }

        /// <summary>A user with sections of their own opens orders only there.</summary>
        private void DemandSection(User user, Guid sectionId)
        {
            var section = Sections.First(s => s.Id == sectionId);
            if (user.Sections.Count > 0 && !user.Sections.Contains(section.Name))
                throw new Fault(FaultKind.PermissionDenied, string.Format("{0} does not serve the section {1}.", user.Name, section.Name));
        }

        /// <summary>The comment of a removal: 1 to 255 characters (a surrogate pair counts as one), not blank.</summary>
        private static void CheckRemovalComment(string comment)
        {
            Fault.Check(!string.IsNullOrWhiteSpace(comment), "A removal needs a comment.");
            Fault.Check(new StringInfo(comment).LengthInTextElements <= MaxRemovalCommentLength,
                "A removal comment is at most " + MaxRemovalCommentLength + " characters.");
        }

        /// <summary>The removal type a user chose; with <paramref name="writeoff"/> true it must be one that writes off.
        /// Returns whether the products are written off.</summary>
        private bool CheckRemoval(string comment, Guid removalTypeId, bool? writeoff)
        {
            CheckRemovalComment(comment);
            var removalType = RemovalTypes.FirstOrDefault(type => type.Id == removalTypeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such removal type.");
            Fault.Check(!removalType.IsAutomatic, "This removal type is not chosen by hand.");
            Fault.Check(writeoff != true || removalType.WriteOff, "This removal type does not write off.");
            return writeoff ?? removalType.WriteOff;
        }

        /// <summary>Deletes a printed item with a comment and a removal type; it stays in the order as deleted.</summary>
        public void RemovePrintedItem(User user, Guid orderId, Guid itemId, string comment, Guid removalTypeId, bool? writeoff)
        {
            var order = EditableOrder(orderId);
            var item = order.Item(itemId) ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such item.");
            Fault.Check(!item.IsDeleted, "The item is deleted already.");
            Fault.Check(item.IsPrinted, "The item is not printed.");
            var writtenOff = CheckRemoval(comment, removalTypeId, writeoff);
            item.IsDeleted = true;
            item.RemovalTypeId = removalTypeId;
            item.RemovalComment = comment;
            item.IsWrittenOff = writtenOff;
        }

        /// <summary>Deletes a modifier of a printed item with a comment and a removal type.</summary>
        public void RemovePrintedModifier(User user, Guid orderId, Guid itemId, Guid modifierId, string comment, Guid removalTypeId, bool? writeoff)
        {
            var item = Item(EditableOrder(orderId), itemId);
            var modifier = Modifier(item, modifierId);
            Fault.Check(item.IsPrinted, "The item is not printed.");
            CheckRemoval(comment, removalTypeId, writeoff);
            item.Modifiers.Remove(modifier);
        }

        /// <summary>Returns a billed order to the New status.</summary>
        public void CancelBill(User user, Guid orderId)
        {
            var order = State.Orders.TryGetValue(orderId, out var found) ? found : throw new Fault(FaultKind.EntityNotFound, "No such order.");
            Fault.Check(order.Status == OrderStatus.Bill, "The order is not billed.");
            user.Demand(Right.CancelBill);
            order.Status = OrderStatus.New;
            order.BillTime = null;
        }
    }
}
