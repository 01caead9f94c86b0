// Stand-in for the Front's plugin API contract, version 5: the operation service (returning served items to cooking).
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Returns a served item to cooking; an item that is not served gives ConstraintViolationException.</summary>
        void UnserveOrderCookingItem(IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials);
    }
}
