// Stand-in for the Front's plugin API contract, versions 6 and 7: quick operations for discounts, and the short
// forms of edit session calls that the discount suites use.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Extensions
{
    public static class DiscountExtensions
    {
        /// <summary>Opens an edit session, adds the discount and submits it.</summary>
        public static void AddDiscount(this IOperationService operationService, IDiscountType discountType, IOrder order, ICredentials credentials)
        {
            if (operationService == null)
                throw new ArgumentNullException(nameof(operationService));
            var editSession = operationService.CreateEditSession();
            editSession.AddDiscount(discountType, order);
            operationService.SubmitChanges(credentials, editSession);
        }

#if V7
        /// <summary>A product item of the main course without a comment.</summary>
        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size)
        {
            return Session(editSession).AddOrderProductItem(id, amount, product, order, guest, size, OrderItemCourse.Invalid, null);
        }

#endif

        private static IEditSession Session(IEditSession editSession)
        {
            return editSession ?? throw new ArgumentNullException(nameof(editSession));
        }
    }
}
