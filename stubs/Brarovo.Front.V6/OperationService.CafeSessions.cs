// Front stand-in: cafe sessions, personal sessions and users of API version 6 (or 7), mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public bool IsAllCafeSessionsOpen()
        {
            return Read(() => restaurant.IsCafeSessionOpen);
        }

        public void OpenCafeSession(ICredentials credentials)
        {
            Change(credentials, user => restaurant.OpenCafeSession(user));
        }

        public void CloseCafeSession(ICredentials credentials)
        {
            Change(credentials, user => restaurant.CloseCafeSession(user));
        }

#if V7
        public void OpenPersonalSession(ICredentials credentials, string value, string otherValue)
        {
            Change(credentials, user => restaurant.OpenPersonalSession(user));
        }

        public void ClosePersonalSession(ICredentials credentials, string value)
        {
            Change(credentials, user => restaurant.ClosePersonalSession(user));
        }

        public void ChangeOrderWaiter(IOrder order, IUser waiter, ICredentials credentials)
        {
            var orderId = Id(order, nameof(order));
            var waiterId = Id(waiter, nameof(waiter));
            Change(credentials, user => restaurant.ChangeOrderWaiter(user, orderId, waiterId));
        }
#endif

        public IReadOnlyList<IUser> GetUsers()
        {
            return Read(() => restaurant.Users.Select(user => new UserEntity(user)).ToList<IUser>());
        }

        public IUser GetUserById(Guid userId)
        {
            return Read(() => new UserEntity(restaurant.User(userId)));
        }

        public IUser GetUser(ICredentials credentials)
        {
            return new UserEntity(User(credentials));
        }
    }
}
