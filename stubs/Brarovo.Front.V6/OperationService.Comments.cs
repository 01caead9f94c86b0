// Front stand-in: the operation service of API version 6 (or 7): item comments, serving, tables.
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void ChangeOrderItemComment(string comment, IOrder order, IOrderCookingItem orderItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeComment(user, Id(order, nameof(order)), Id(orderItem, nameof(orderItem)), comment));
        }

        public void DeleteOrderItemComment(IOrder order, IOrderCookingItem orderItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteComment(user, Id(order, nameof(order)), Id(orderItem, nameof(orderItem))));
        }
    }
}
