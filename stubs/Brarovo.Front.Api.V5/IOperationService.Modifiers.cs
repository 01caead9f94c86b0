// Stand-in for the Front's plugin API contract, version 5: the operation service (modifiers of order items).
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Removes a modifier of an item that is not printed (else ConstraintViolationException).</summary>
        void DeleteOrderModifierItem(IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials);
    }
}
