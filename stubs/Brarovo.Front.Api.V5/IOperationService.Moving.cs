// Stand-in for the Front's plugin API contract, version 5: the operation service (tables, moving items between orders).
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>The tables of every restaurant section.</summary>
        IReadOnlyList<ITable> GetTables();

        /// <summary>Moves an item with its modifiers to a guest of the destination order: a guest not in that order gives
        /// EntityNotFoundException, a user without the right to move items PermissionDeniedException.</summary>
        void MoveOrderItemToAnotherOrder(IOrderRootItem orderItem, IOrder order, IOrderGuestItem destinationGuest, IOrder destinationOrder, ICredentials credentials);
    }
}
