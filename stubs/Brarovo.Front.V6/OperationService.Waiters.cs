// Front stand-in: the operation service of API version 6 (or 7): orders listed and their waiters changed, banquets,
// clients and deliveries read.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IUser GetUserById(Guid userId)
        {
            return Read(() => new UserEntity(restaurant.User(userId)));
        }

#if V7
        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosed)
        {
            return Orders(includeDeleted, includeClosed);
        }
#else
        public IReadOnlyList<IOrder> GetOrders()
        {
            return Orders(false, true);
        }
#endif

        private IReadOnlyList<IOrder> Orders(bool includeDeleted, bool includeClosed)
        {
            return Read(() => restaurant.ListOrders(includeDeleted, includeClosed)
                .Select(order => restaurant.IsDelivery(order) ? new DeliveryOrderEntity(restaurant, order) : new OrderEntity(restaurant, order))
                .ToList<IOrder>());
        }

        public void ChangeOrderWaiter(IOrder order, IUser waiter, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeWaiter(user, Id(order, nameof(order)), Id(waiter, nameof(waiter))));
        }

    }
}
