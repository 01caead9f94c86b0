// Stand-in for the Front's plugin API contract, version 5: the edit session (product items added in a chosen course).
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        /// <summary>As the overload without a course, with the item in <paramref name="course"/>.</summary>
        INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize, OrderItemCourse course);

        /// <summary>As the overload without a course, with the item's id chosen by the caller and the item in
        /// <paramref name="course"/>.</summary>
        INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize, OrderItemCourse course);
    }
}
