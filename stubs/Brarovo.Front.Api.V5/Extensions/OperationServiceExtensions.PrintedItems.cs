// Stand-in for the Front's plugin API contract, version 5: quick removal of a printed item (one edit session).
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static partial class OperationServiceExtensions
    {
        public static void DeletePrintedOrderItem(this IOperationService operationService, string comment, WriteoffOptions writeoffOptions, IOrder order, IOrderRootItem orderItemToDelete, ICredentials credentials)
        {
            var editSession = operationService.CreateEditSession();
            editSession.DeletePrintedOrderItem(comment, writeoffOptions, order, orderItemToDelete);
            operationService.SubmitChanges(credentials, editSession);
        }
    }
}
