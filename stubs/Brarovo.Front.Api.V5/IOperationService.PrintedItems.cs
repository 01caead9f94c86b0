// Stand-in for the Front's plugin API contract, version 5: the operation service (printed modifiers, billing).
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Removes a modifier of a printed item with a comment (1 to 255 characters, not blank) and a removal
        /// type chosen by hand, else ConstraintViolationException.</summary>
        void DeletePrintedOrderModifierItem(string comment, WriteoffOptions writeoffOptions, IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials);

        /// <summary>Bills the order as its bill cheque does, without printing one.</summary>
        void BillOrder(ICredentials credentials, IOrder order, int value);
    }
}
