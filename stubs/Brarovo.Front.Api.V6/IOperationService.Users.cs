// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (users part).
using System;
using System.Collections.Generic;
#if V7
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
#endif
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IReadOnlyList<IUser> GetUsers();

        IUser GetUserById(Guid userId);

#if V7
        /// <summary>Hands the order to another waiter: an order that is paid or closed gives
        /// ConstraintViolationException, a cancelled delivery NotSupportedException.</summary>
        void ChangeOrderWaiter(IOrder order, IUser waiter, ICredentials credentials);
#endif
    }
}
