// Stand-in for the Front's plugin API contract, versions 6 and 7: short forms of edit session calls.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Extensions
{
    /// <summary>Edit session calls with the usual defaults: no size, the default course, no comment.</summary>
    public static class EditSessionExtensions
    {
#if V7
        private const OrderItemCourse DefaultCourse = OrderItemCourse.Invalid;
#else
        private const OrderItemCourse DefaultCourse = OrderItemCourse.MainCourse;
#endif

        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest)
        {
            return AddOrderProductItem(editSession, Guid.NewGuid(), amount, product, order, guest);
        }

        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest)
        {
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
#if V7
            return editSession.AddOrderProductItem(id, amount, product, order, guest, null, DefaultCourse, null);
#else
            return editSession.AddOrderProductItem(id, amount, product, order, guest, null, DefaultCourse);
#endif
        }

        /// <summary>Adds a product item in the default course (and, in version 7, without a comment).</summary>
        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size)
        {
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
#if V7
            return editSession.AddOrderProductItem(amount, product, order, guest, size, DefaultCourse, null);
#else
            return editSession.AddOrderProductItem(amount, product, order, guest, size, DefaultCourse);
#endif
        }

#if V7
        /// <summary>Adds a guest with the default name.</summary>
        public static INewOrderGuestItemStub AddOrderGuest(this IEditSession editSession, IOrderStub order)
        {
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
            return editSession.AddOrderGuest(null, order);
        }
#endif
    }
}
