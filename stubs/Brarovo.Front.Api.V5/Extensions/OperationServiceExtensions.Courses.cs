// Stand-in for the Front's plugin API contract, version 5: quick addition of a product item with its id and course (one edit session).
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static partial class OperationServiceExtensions
    {
        /// <summary>Adds a product item with the id chosen by the caller, in the given course.</summary>
        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, Guid id, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize productSize, ICredentials credentials, OrderItemCourse course)
        {
            var editSession = operationService.CreateEditSession();
            var productItemStub = editSession.AddOrderProductItem(id, amount, product, order, guest, productSize, course);
            return operationService.SubmitChanges(credentials, editSession).Get(productItemStub);
        }
    }
}
