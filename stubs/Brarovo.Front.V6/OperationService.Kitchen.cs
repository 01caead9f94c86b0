// Front stand-in: the operation service of API version 6 (or 7), serving cooked items.
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void ServeOrderCookingItem(IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.Serve(user, Id(order, nameof(order)), Id(orderCookingItem, nameof(orderCookingItem))));
        }

        public void UnserveOrderCookingItem(IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.Unserve(user, Id(order, nameof(order)), Id(orderCookingItem, nameof(orderCookingItem))));
        }
    }
}
