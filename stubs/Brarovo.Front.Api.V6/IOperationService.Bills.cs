// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (bills and printed items part).
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Returns a billed order to the New status; an order that is not billed gives ConstraintViolationException.</summary>
        void CancelBill(ICredentials credentials, IOrder order);

        /// <summary>Deletes a modifier of a printed item, with a comment and a removal type, as a printed item is deleted.</summary>
        void DeletePrintedOrderModifierItem(string comment, WriteoffOptions writeoffOptions, IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials);
    }
}
