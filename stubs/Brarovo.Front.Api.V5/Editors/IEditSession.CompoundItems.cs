// Stand-in for the Front's plugin API contract, version 5: the edit session (compound items).
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        /// <summary>On submit the item needs exactly one primary component and its mandatory modifiers, else
        /// ConstraintViolationException.</summary>
        INewOrderCompoundItemStub AddOrderCompoundItem(IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize = null,
            OrderItemCourse course = OrderItemCourse.Starter);

        /// <summary>As the overload without id, with the item's id chosen by the caller; Guid.Empty gives
        /// ArgumentOutOfRangeException.</summary>
        INewOrderCompoundItemStub AddOrderCompoundItem(Guid id, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize = null,
            OrderItemCourse course = OrderItemCourse.Starter);

        INewOrderCompoundItemComponentStub AddPrimaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem);

        /// <summary>Guid.Empty gives ArgumentOutOfRangeException.</summary>
        INewOrderCompoundItemComponentStub AddPrimaryComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem);

        INewOrderCompoundItemComponentStub AddSecondaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem);

        /// <summary>Guid.Empty gives ArgumentOutOfRangeException.</summary>
        INewOrderCompoundItemComponentStub AddSecondaryComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem);
    }
}
