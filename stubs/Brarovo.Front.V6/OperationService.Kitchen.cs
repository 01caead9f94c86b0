// Front stand-in: the operation service of API version 5, 6 or 7 (V5, V7 defined), serving cooked items.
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
