// Front stand-in: the edit session of API version 5, discounts part.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public void AddDiscount(IDiscountType discountType, IOrderStub order)
        {
            Changes.Add(user => restaurant.AddDiscount(user, Id(order, nameof(order)), Id(discountType, nameof(discountType))));
        }

        public void ChangeSelectiveDiscount(IOrderStub order, IDiscountType discountType, IReadOnlyList<IOrderProductItemStub> orderProductItems)
        {
            Changes.Add(user =>
            {
                if (orderProductItems == null)
                    throw new ArgumentNullException(nameof(orderProductItems));
                restaurant.SetSelectiveDiscountItems(user, Id(order, nameof(order)), Id(discountType, nameof(discountType)),
                    orderProductItems.Select(item => Id(item, nameof(orderProductItems))).ToList());
            });
        }

        public INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub orderProductItem)
        {
            return AddModifier(id, amount, product, productGroup, order, orderProductItem);
        }
    }
}
