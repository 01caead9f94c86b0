// Front stand-in: the operation service of API version 5, 6 or 7 (V5, V7 defined), moving an item to another guest of its order.
#if V5
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
#else
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
#endif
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
