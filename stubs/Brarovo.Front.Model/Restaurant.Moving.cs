// Front stand-in: moving items between orders, with the checks the Front makes on them.
using System;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>Moves an item with its modifiers to a guest of another (or the same) order; its price and taxes
        /// follow the destination order's price category and order type, unless an open price was set.</summary>
        public void MoveItemToOrder(User user, Guid orderId, Guid itemId, Guid destinationOrderId, Guid destinationGuestId)
        {
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            var destination = EditableOrder(destinationOrderId);
            Guest(destination, destinationGuestId);
            user.Demand(Right.MoveItems);
            order.Items.Remove(item);
            item.GuestId = destinationGuestId;
            destination.Items.Add(item);
            var product = Product(item.ProductId);
            if (!item.HasOpenPriceSet)
                item.Price = Price(destination, product, item.SizeId);
            item.TaxPercent = TaxPercent(destination, product);
            item.Modifiers.ForEach(modifier => modifier.TaxPercent = TaxPercent(destination, Product(modifier.ProductId)));
            item.Components.ForEach(component => component.TaxPercent = item.TaxPercent);
        }
    }
}
