// Front stand-in: serving cooked items, with the checks the Front makes on them.
using System;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>Serves a printed item whose cooking has started (a later course starts cooking on demand).</summary>
        public void Serve(User user, Guid orderId, Guid itemId)
        {
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(item.IsPrinted, "The item is not printed.");
            Fault.Check(item.Status != ItemStatus.Served, "The item is served already.");
            Fault.Check(item.CookingStartTime != null, "The item's course has not started cooking.");
            item.Status = ItemStatus.Served;
            item.ServeTime = DateTime.Now;
        }

        /// <summary>Returns a served item to cooking.</summary>
        public void Unserve(User user, Guid orderId, Guid itemId)
        {
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(item.Status == ItemStatus.Served, "The item is not served.");
            item.Status = ItemStatus.Printed;
            item.ServeTime = null;
        }
    }
}
