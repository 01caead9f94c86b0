// Stand-in for the Front's plugin API contract, versions 6 and 7: shorter forms of edit session changes, and quick
// delivery operations on the operation service.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Extensions
{
    public static class ClientDeliveryExtensions
    {
        /// <summary>A guest with the default name ("Гость N").</summary>
        public static INewOrderGuestItemStub AddOrderGuest(this IEditSession editSession, string name = null, IOrderStub order = null)
        {
            return Session(editSession).AddOrderGuest(name, order);
        }

#if V7
        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, decimal amount, IProduct product, IOrderStub order,
            IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.Invalid, string comment = null)
        {
            return Session(editSession).AddOrderProductItem(amount, product, order, guest, size, course, comment);
        }

        public static INewOrderModifierItemStub AddOrderModifierItem(this IEditSession editSession, int amount, IProduct product, IProductGroup productGroup = null,
            IOrderStub order = null, IOrderProductItemStub orderItemWithModifiers = null)
        {
            return Session(editSession).AddOrderModifierItem(amount, product, productGroup, order, orderItemWithModifiers);
        }
#else
        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, decimal amount, IProduct product, IOrderStub order,
            IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.MainCourse)
        {
            return Session(editSession).AddOrderProductItem(amount, product, order, guest, size, course);
        }
#endif

        public static void ChangeOrderOriginName(this IOperationService operationService, string originName, IOrder order, ICredentials credentials)
        {
            var editSession = OpenEditSession(operationService);
            editSession.ChangeOrderOriginName(originName, order);
            operationService.SubmitChanges(credentials, editSession);
        }

        private static IEditSession Session(IEditSession editSession)
        {
            return editSession ?? throw new ArgumentNullException(nameof(editSession));
        }

        private static IEditSession OpenEditSession(IOperationService operationService)
        {
            if (operationService == null)
                throw new ArgumentNullException(nameof(operationService));
            return operationService.CreateEditSession();
        }
    }
}
