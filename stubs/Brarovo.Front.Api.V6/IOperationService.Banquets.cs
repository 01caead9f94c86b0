// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (banquets part).
using System;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        void ChangeEstimatedOrderGuestsCount(int count, IOrder order, ICredentials credentials);

        /// <summary>Makes the order a banquet of the client, expected at <paramref name="estimatedStartTime"/>.</summary>
        IReserve CreateBanquet(DateTime estimatedStartTime, IClient client, IOrder order, ICredentials credentials);

        /// <summary>Starts a banquet, served by <paramref name="user"/>.</summary>
        void StartBanquet(IReserve reserve, IUser user, ICredentials credentials);
    }
}
