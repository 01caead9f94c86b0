// Front stand-in: the edit session of API version 5: product items in a course, modifiers with a comment.
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize,
            OrderItemCourse course, string comment)
        {
            var stub = Add(new Stub(order, id), user =>
            {
                var item = restaurant.AddProductItem(user, Id(order, nameof(order)), id, Id(product, nameof(product)), amount,
                    Id(guest, nameof(guest)), OptionalId(productSize), Map.Course(course));
                item.Comment = comment;
            });
            Checks.Add(() => restaurant.CheckRequiredModifiers(Id(order, nameof(order)), id));
            return stub;
        }

        public INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub productItem,
            string comment)
        {
            var stub = AddOrderModifierItem(id, amount, product, productGroup, order, productItem);
            Changes.Add(user => restaurant.Modifier(restaurant.Item(restaurant.Order(Id(order, nameof(order))), Id(productItem, nameof(productItem))), id).Comment = comment);
            return stub;
        }
    }
}
