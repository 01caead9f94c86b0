// Stand-in for the Front's plugin API contract, version 5: the operation service (comments of items).
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>A blank comment or one over 255 characters gives ArgumentOutOfRangeException; a printed item or a
        /// section that takes no comments ConstraintViolationException.</summary>
        void ChangeOrderItemComment(string comment, IOrder order, IOrderCookingItem item, ICredentials credentials);

        /// <summary>A printed item or a section that takes no comments gives ConstraintViolationException.</summary>
        void DeleteOrderItemComment(IOrder order, IOrderCookingItem item, ICredentials credentials);
    }
}
