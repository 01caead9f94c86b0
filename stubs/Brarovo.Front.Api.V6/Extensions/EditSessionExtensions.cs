// Stand-in for the Front's plugin API contract, versions 6 and 7: short forms of edit session changes.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Extensions
{
    public static class EditSessionExtensions
    {
        /// <summary>Adds a product item without a size, in the default course.</summary>
        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest)
        {
            return AddOrderProductItem(editSession, amount, product, order, guest, null);
        }

        /// <summary>Adds a product item in the default course (and, in version 7, without a comment).</summary>
        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size)
        {
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
#if V7
            return editSession.AddOrderProductItem(amount, product, order, guest, size, OrderItemCourse.Invalid, null);
#else
            return editSession.AddOrderProductItem(amount, product, order, guest, size, OrderItemCourse.MainCourse);
#endif
        }
    }
}
