// Stand-in for the Front's plugin API contract, versions 6 and 7: more quick operations on order items.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;

namespace Brarovo.Front.Api.Extensions
{
    /// <summary>Quick operations: each opens an edit session, records the one change and submits it.</summary>
    public static class OrderItemExtensions
    {
        /// <summary>Adds a product item without a size, in the default course.</summary>
        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, Guid id, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderProductItem(id, amount, product, order, guest);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }

        public static IOrderModifierItem AddOrderModifierItem(this IOperationService operationService, Guid id, int amount, IProduct product, IProductGroup productGroup, IOrder order, IOrderProductItem orderProductItem, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderModifierItem(id, amount, product, productGroup, order, orderProductItem);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }

        private static IEditSession OpenEditSession(IOperationService operationService)
        {
            if (operationService == null)
                throw new ArgumentNullException(nameof(operationService));
            return operationService.CreateEditSession();
        }
    }
}
