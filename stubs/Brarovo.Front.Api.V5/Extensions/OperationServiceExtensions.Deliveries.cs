// Stand-in for the Front's plugin API contract, version 5: quick forms of delivery changes, each one edit session
// opened, changed and submitted.
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static class OperationServiceDeliveryExtensions
    {
        public static void ChangeOrderOriginName(this IOperationService operationService, string originName, IOrder order, ICredentials credentials)
        {
            var editSession = operationService.CreateEditSession();
            editSession.ChangeOrderOriginName(originName, order);
            operationService.SubmitChanges(credentials, editSession);
        }

        public static void ChangeEstimatedOrderGuestsCount(this IOperationService operationService, int estimatedGuestsCount, IOrder order, ICredentials credentials)
        {
            var editSession = operationService.CreateEditSession();
            editSession.ChangeEstimatedOrderGuestsCount(estimatedGuestsCount, order);
            operationService.SubmitChanges(credentials, editSession);
        }

        /// <summary>Adds a product item without size.</summary>
        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest)
        {
            return editSession.AddOrderProductItem(amount, product, order, guest, null);
        }
    }
}
