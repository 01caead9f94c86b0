// Front stand-in: comments of order items, and serving printed items.
using System;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public const int MaxCommentLength = 255;

        /// <summary>Sets (or replaces) the comment of an item that is not printed, in a section that takes comments.</summary>
        public void ChangeComment(User user, Guid orderId, Guid itemId, string comment)
        {
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));
            if (comment.Length > MaxCommentLength || comment.Trim().Length == 0)
                throw new ArgumentOutOfRangeException(nameof(comment), "A comment is 1 to " + MaxCommentLength + " characters, not blank.");
            CommentableItem(orderId, itemId).Comment = comment;
        }

        public void DeleteComment(User user, Guid orderId, Guid itemId)
        {
            CommentableItem(orderId, itemId).Comment = null;
        }

        private OrderItem CommentableItem(Guid orderId, Guid itemId)
        {
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(Section(order).AllowsComments, "The section takes no comments on items.");
            Fault.Check(!item.IsPrinted, "The comment of a printed item cannot change.");
            return item;
        }


        public System.Collections.Generic.IEnumerable<Table> Tables => Sections.SelectMany(section => section.Tables);
    }
}
