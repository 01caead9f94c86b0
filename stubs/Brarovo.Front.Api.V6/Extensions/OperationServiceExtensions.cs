// Stand-in for the Front's plugin API contract, versions 6 and 7: quick operations on the operation service.
using System;
#if V7
using System.Collections.Generic;
#endif
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;

namespace Brarovo.Front.Api.Extensions
{
    /// <summary>
    /// Each quick operation opens an edit session, records the one change, submits it with the credentials
    /// and returns what was created; the checks are those of SubmitChanges.
    /// </summary>
    public static class OperationServiceExtensions
    {
        public static IOrderGuestItem AddOrderGuest(this IOperationService operationService, string name, IOrder order, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderGuest(name, order);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }

        public static IOrderGuestItem AddOrderGuest(this IOperationService operationService, Guid id, string name, IOrder order, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderGuest(id, name, order);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }

#if V7
        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize size = null, ICredentials credentials = null, OrderItemCourse course = OrderItemCourse.Invalid, string comment = null)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderProductItem(amount, product, order, guest, size, course, comment);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }

        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, Guid id, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize size, ICredentials credentials, OrderItemCourse course = OrderItemCourse.Invalid, string comment = null)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderProductItem(id, amount, product, order, guest, size, course, comment);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }
#else
        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize size, ICredentials credentials, OrderItemCourse course = OrderItemCourse.MainCourse)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderProductItem(amount, product, order, guest, size, course);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }

        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, Guid id, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize size, ICredentials credentials, OrderItemCourse course = OrderItemCourse.MainCourse)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderProductItem(id, amount, product, order, guest, size, course);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }
#endif

        public static IOrderModifierItem AddOrderModifierItem(this IOperationService operationService, int amount, IProduct product, IProductGroup productGroup, IOrder order, IOrderProductItem orderProductItem, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            var stub = editSession.AddOrderModifierItem(amount, product, productGroup, order, orderProductItem);
            return operationService.SubmitChanges(credentials, editSession).Get(stub);
        }

        public static void ChangeOrderCookingItemAmount(this IOperationService operationService, decimal amount, IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            editSession.ChangeOrderCookingItemAmount(amount, orderCookingItem, order);
            operationService.SubmitChanges(credentials, editSession);
        }

        public static void SetOrderType(this IOperationService operationService, IOrderType orderType, IOrder order, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            editSession.SetOrderType(orderType, order);
            operationService.SubmitChanges(credentials, editSession);
        }

#if V7
        public static void DeletePrintedOrderItems(this IOperationService operationService, string comment, WriteoffOptions writeoffOptions, IOrder order, IReadOnlyList<IOrderRootItem> orderItems, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            editSession.DeletePrintedOrderItems(comment, writeoffOptions, order, orderItems);
            operationService.SubmitChanges(credentials, editSession);
        }
#else
        public static void DeletePrintedOrderItem(this IOperationService operationService, string comment, WriteoffOptions writeoffOptions, IOrder order, IOrderRootItem orderItemToDelete, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            editSession.DeletePrintedOrderItem(comment, writeoffOptions, order, orderItemToDelete);
            operationService.SubmitChanges(credentials, editSession);
        }
#endif

        private static IEditSession OpenEditSession(IOperationService operationService)
        {
            if (operationService == null)
                throw new ArgumentNullException(nameof(operationService));
            return operationService.CreateEditSession();
        }
    }
}
