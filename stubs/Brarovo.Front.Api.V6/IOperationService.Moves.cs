// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (moving items).
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Moves an item that is not printed, with its modifiers and components, to a guest of another order.</summary>
        void MoveOrderItemToAnotherOrder(IOrderRootItem orderItem, IOrder sourceOrder, IOrderGuestItem destinationGuest, IOrder destinationOrder, ICredentials credentials);

        /// <summary>Moves an item to another guest of the same order.</summary>
        void MoveOrderItemToAnotherGuest(IOrderRootItem orderItem, IOrderGuestItem destinationGuest, IOrder order, ICredentials credentials);
    }
}
