// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (users part).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>The user the credentials belong to.</summary>
        IUser GetUser(ICredentials credentials);

    }
}
