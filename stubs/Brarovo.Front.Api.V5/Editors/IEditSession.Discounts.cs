// Stand-in for the Front's plugin API contract, version 5: the edit session (discounts).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        /// <summary>On submit: a deleted or switched-off type, one not for the order's section or service type, or one
        /// already in the order gives EntityUsingException; a billed order ConstraintViolationException.</summary>
        void AddDiscount(IDiscountType discountType, IOrderStub order);

        /// <summary>Limits a selective discount of the order to these items; a type that is not selective gives
        /// EntityUsingException on submit.</summary>
        void ChangeSelectiveDiscount(IOrderStub order, IDiscountType discountType, IReadOnlyList<IOrderProductItemStub> orderProductItems);

        /// <summary>As AddOrderModifierItem, with the modifier's id chosen by the caller.</summary>
        INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub orderProductItem);
    }
}
