// Front stand-in: the operation service of API version 6 (or 7), moving an item to another guest of its order.
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void MoveOrderItemToAnotherGuest(IOrderRootItem orderItem, IOrderGuestItem destinationGuest, IOrder order, ICredentials credentials)
        {
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.MoveItemToOrder(user, orderId, Id(orderItem, nameof(orderItem)), orderId, Id(destinationGuest, nameof(destinationGuest))));
        }
    }
}
