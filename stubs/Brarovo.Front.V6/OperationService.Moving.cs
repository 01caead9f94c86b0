// Front stand-in: the operation service of API version 5, 6 or 7 (V5, V7 defined), tables and moving items between orders.
using System.Collections.Generic;
using System.Linq;
#if V5
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;
#else
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
#endif
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IReadOnlyList<ITable> GetTables()
        {
            return Read(() => restaurant.Sections.SelectMany(section => section.Tables).Select(table => new TableEntity(table)).ToList<ITable>());
        }

        public void MoveOrderItemToAnotherOrder(IOrderRootItem orderItem, IOrder order, IOrderGuestItem destinationGuest, IOrder destinationOrder, ICredentials credentials)
        {
            Change(credentials, user => restaurant.MoveItemToOrder(user, Id(order, nameof(order)), Id(orderItem, nameof(orderItem)),
                Id(destinationOrder, nameof(destinationOrder)), Id(destinationGuest, nameof(destinationGuest))));
        }
    }
}
