// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (moving an item to another guest).
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Moves an item, with its modifiers (and a compound item with its components), to another guest of the
        /// same order. A guest that is not of the order gives EntityNotFoundException.</summary>
        void MoveOrderItemToAnotherGuest(IOrderRootItem orderItem, IOrderGuestItem destinationGuest, IOrder order, ICredentials credentials);
    }
}
