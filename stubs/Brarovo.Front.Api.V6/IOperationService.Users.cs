// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (users part).
#if V7
using System;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
#endif
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IReadOnlyList<IUser> GetUsers();

#if V7
        IUser GetUserById(Guid userId);

        /// <summary>Hands the order to another waiter: an order that is paid or closed gives
        /// ConstraintViolationException, a cancelled delivery NotSupportedException.</summary>
        void ChangeOrderWaiter(IOrder order, IUser waiter, ICredentials credentials);
#endif
    }
}
