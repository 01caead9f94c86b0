// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (moving items and orders part).
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Every table of every section.</summary>
        IReadOnlyList<ITable> GetTables();

        /// <summary>Moves an item, with its modifiers, to a guest of another order. A guest that is not of the
        /// destination order gives EntityNotFoundException; a user without the right, PermissionDeniedException.</summary>
        void MoveOrderItemToAnotherOrder(IOrderRootItem orderItem, IOrder order, IOrderGuestItem destinationGuest, IOrder destinationOrder, ICredentials credentials);
    }
}
