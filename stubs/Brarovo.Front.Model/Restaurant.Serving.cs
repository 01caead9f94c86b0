// Front stand-in: serving the items of an order.
using System;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>A printed item is served to the guest.</summary>
        public void Serve(User user, Guid orderId, Guid itemId)
        {
            var item = Item(EditableOrder(orderId), itemId);
            Fault.Check(item.IsPrinted, "Only a printed item is served.");
            item.Status = ItemStatus.Served;
            item.ServeTime = DateTime.Now;
        }
    }
}
