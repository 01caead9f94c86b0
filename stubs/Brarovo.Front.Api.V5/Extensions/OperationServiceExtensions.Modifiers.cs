// Stand-in for the Front's plugin API contract, version 5: quick operations on items in a course and on modifiers under given ids (one edit session each).
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static partial class OperationServiceExtensions
    {
        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, Guid id, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize productSize, ICredentials credentials, OrderItemCourse course)
        {
            var editSession = operationService.CreateEditSession();
            var productItemStub = editSession.AddOrderProductItem(id, amount, product, order, guest, productSize, course);
            return operationService.SubmitChanges(credentials, editSession).Get(productItemStub);
        }

        public static IOrderModifierItem AddOrderModifierItem(this IOperationService operationService, Guid id, int amount, IProduct product, IProductGroup productGroup, IOrder order, IOrderProductItem productItem, ICredentials credentials)
        {
            var editSession = operationService.CreateEditSession();
            var modifierItemStub = editSession.AddOrderModifierItem(id, amount, product, productGroup, order, productItem);
            return operationService.SubmitChanges(credentials, editSession).Get(modifierItemStub);
        }
    }
}
