// Front stand-in: the operation service of API version 5, 6 or 7 (V5, V7 defined), cooking groups.
using System.Collections.Generic;
using System.Linq;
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
        public void GroupOrderCookingItems(IReadOnlyList<IOrderCookingItem> orderCookingItems, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.GroupCookingItems(user, Id(order, nameof(order)), Ids(orderCookingItems, nameof(orderCookingItems))));
        }

        public void UngroupOrderCookingItems(IReadOnlyList<IOrderCookingItem> orderCookingItems, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.UngroupCookingItems(user, Id(order, nameof(order)), Ids(orderCookingItems, nameof(orderCookingItems))));
        }

        public IReadOnlyList<IReadOnlyList<IOrderCookingItem>> GetOrderItemProductGroups(IOrder order)
        {
            var orderId = Id(order, nameof(order));
            return Read(() =>
            {
                var current = restaurant.Order(orderId);
                return restaurant.CookingGroups(current)
                    .Select(group => group.Select(item => (IOrderCookingItem)ItemEntity.Create(restaurant, current, item)).ToList())
                    .ToList<IReadOnlyList<IOrderCookingItem>>();
            });
        }
    }
}
