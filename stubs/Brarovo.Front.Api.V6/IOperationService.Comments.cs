// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (item comments, serving, tables).
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Sets or replaces the comment of an item that is not printed yet. A comment is 1 to 255 characters and
        /// not blank (else ArgumentOutOfRangeException); a printed item, or a section that takes no comments, gives
        /// ConstraintViolationException.</summary>
        void ChangeOrderItemComment(string comment, IOrder order, IOrderCookingItem orderItem, ICredentials credentials);

        /// <summary>Removes the comment of an item that is not printed yet.</summary>
        void DeleteOrderItemComment(IOrder order, IOrderCookingItem orderItem, ICredentials credentials);
    }
}
