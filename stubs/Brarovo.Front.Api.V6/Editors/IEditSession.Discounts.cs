// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session (discounts part).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>Adds a discount or increase of the type; applied with the session's other changes.</summary>
        void AddDiscount(IDiscountType discountType, IOrderStub order);

        /// <summary>Chooses the items that the order's selective discount of this type covers; a type that is not
        /// selective is refused with EntityUsingException.</summary>
        void ChangeSelectiveDiscount(IOrderStub order, IDiscountType discountType, IReadOnlyList<IOrderProductItemStub> orderProductItems);

        INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub orderProductItem);
    }
}
