// Front stand-in: the operation service of API version 5, modifiers of order items.
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void DeleteOrderModifierItem(IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteModifier(user, Id(order, nameof(order)), Id(orderProductItem, nameof(orderProductItem)),
                Id(orderModifierItem, nameof(orderModifierItem))));
        }
    }
}
