// Front stand-in: the operation service of API version 5, returning served items to cooking.
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void UnserveOrderCookingItem(IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.Unserve(user, Id(order, nameof(order)), Id(orderCookingItem, nameof(orderCookingItem))));
        }
    }
}
