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
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
#if V7
            return editSession.AddOrderProductItem(amount, product, order, guest, null, OrderItemCourse.Invalid, null);
#else
            return editSession.AddOrderProductItem(amount, product, order, guest, null, OrderItemCourse.MainCourse);
#endif
        }
    }
}
