// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (serving part).
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Marks a printed item served.</summary>
        void ServeOrderCookingItem(IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials);
    }
}
