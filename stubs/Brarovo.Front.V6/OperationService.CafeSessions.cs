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

#endif

    }
}
