// Front stand-in: the edit session of API version 5, product items added in a chosen course.
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize, OrderItemCourse course)
        {
            return AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, productSize, course);
        }

        public INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize, OrderItemCourse course)
        {
            return AddOrderProductItem(id, amount, product, order, guest, productSize, course, null);
        }
    }
}
