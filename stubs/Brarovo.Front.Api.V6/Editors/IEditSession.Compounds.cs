// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session (compound items, their components and
// their modifiers under ids the plugin chose).
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>An empty id gives ArgumentOutOfRangeException at once. On submit the item needs exactly one primary
        /// component and at most one secondary one, and the modifiers its template requires.</summary>
#if V7
        INewOrderCompoundItemStub AddOrderCompoundItem(Guid id, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.Invalid);
#else
        INewOrderCompoundItemStub AddOrderCompoundItem(Guid id, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size = null, OrderItemCourse course = OrderItemCourse.MainCourse);
#endif

        INewOrderCompoundItemComponentStub AddPrimaryComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem);

        INewOrderCompoundItemComponentStub AddSecondaryComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem);

        /// <summary>Adds a modifier to one component (a splittable modifier of the template).</summary>
        INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub orderCompoundItemComponent);

        INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemStub orderCompoundItem);

        INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub orderCompoundItemComponent);
    }
}
