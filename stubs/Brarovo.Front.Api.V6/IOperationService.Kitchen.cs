// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (serving cooked items part).
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Marks a printed item whose cooking has started as served; an unprinted or served item,
        /// or one of a later course not yet cooking, gives ConstraintViolationException.</summary>
        void ServeOrderCookingItem(IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials);

        /// <summary>Returns a served item to cooking; an item that is not served gives ConstraintViolationException.</summary>
        void UnserveOrderCookingItem(IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials);
    }
}
