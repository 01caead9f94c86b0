// Front stand-in: the edit session of API version 6 (or 7): items with given ids, comments.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
#if !V7
        public INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size, OrderItemCourse course, string comment)
        {
            var id = Guid.NewGuid();
            var stub = AddOrderProductItem(id, amount, product, order, guest, size, course);
            Add(user => restaurant.Item(restaurant.Order(Id(order, nameof(order))), id).Comment = comment);
            return stub;
        }
#endif
    }
}
