// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (orders listed, their waiters changed).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IUser GetUserById(Guid userId);

#if V7
        /// <summary>The orders, oldest first: deleted ones with <paramref name="includeDeleted"/>, closed ones with <paramref name="includeClosed"/>.</summary>
        IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosed);
#else
        /// <summary>The orders that are not deleted, oldest first.</summary>
        IReadOnlyList<IOrder> GetOrders();
#endif

        /// <summary>Hands the order to another waiter. A deleted or closed order gives ConstraintViolationException, a
        /// delivery NotSupportedException, a banquet that has not started InvalidOperationException.</summary>
        void ChangeOrderWaiter(IOrder order, IUser waiter, ICredentials credentials);
    }
}
