// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session that records changes.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    /// <summary>
    /// Records changes and returns stubs for what it creates; nothing is checked or applied until
    /// IOperationService.SubmitChanges, which applies all of them or none.
    /// </summary>
    public partial interface IEditSession
    {
        INewOrderStub CreateOrder(ITable table);

        INewOrderStub CreateOrder(IReadOnlyList<ITable> tables, IUser waiter);

#if V7
        INewOrderGuestItemStub AddOrderGuest(string name, IOrderStub order);

        INewOrderGuestItemStub AddOrderGuest(Guid id, string name, IOrderStub order);
#else
        INewOrderGuestItemStub AddOrderGuest(string name, IOrderStub orderStub);

        INewOrderGuestItemStub AddOrderGuest(Guid id, string name, IOrderStub orderStub);
#endif

#if V7
        INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.Invalid, string comment = null);

        INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.Invalid, string comment = null);

        INewOrderCompoundItemStub AddOrderCompoundItem(IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size, OrderItemCourse course = OrderItemCourse.Invalid);
#else
        INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.MainCourse, string comment = null);

        INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.MainCourse, string comment = null);

        INewOrderCompoundItemStub AddOrderCompoundItem(IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.MainCourse);
#endif

        INewOrderCompoundItemComponentStub AddPrimaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem);

        INewOrderCompoundItemComponentStub AddSecondaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem);

        INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub orderProductItem);

        INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemStub orderCompoundItem);

        void ChangeOrderCookingItemAmount(decimal amount, IOrderCookingItemStub orderCookingItem, IOrderStub order);

        /// <summary>A null order type is recorded; SubmitChanges rejects it with ArgumentNullException.</summary>
        void SetOrderType(IOrderType orderType, IOrderStub order);

#if V7
        void DeletePrintedOrderItems(string comment, WriteoffOptions writeoffOptions, IOrderStub order, IReadOnlyList<IOrderRootItem> orderItems);
#else
        void DeletePrintedOrderItem(string comment, WriteoffOptions writeoffOptions, IOrderStub order, IOrderRootItem orderItem);
#endif
    }
}
