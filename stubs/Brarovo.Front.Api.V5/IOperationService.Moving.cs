// Stand-in for the Front's plugin API contract, version 5: the operation service (moving items, tables).
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>The tables of every section.</summary>
        IReadOnlyList<ITable> GetTables();

        /// <summary>Moves the item with its modifiers to a guest of another order.</summary>
        void MoveOrderItemToAnotherOrder(IOrderRootItem item, IOrder order, IOrderGuestItem destinationGuest, IOrder destinationOrder, ICredentials credentials);

        /// <summary>Moves the item to another guest of the same order.</summary>
        void MoveOrderItemToAnotherGuest(IOrderRootItem item, IOrderGuestItem destinationGuest, IOrder order, ICredentials credentials);
    }
}
