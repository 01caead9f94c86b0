// Stand-in for the Front's plugin API contract, version 5: the edit session (items in a course, modifiers under given ids, modifiers of components).
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        /// <summary>As AddOrderProductItem(id, ...), in the course given and with a comment (null for none).</summary>
        INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize,
            OrderItemCourse course, string comment = null);

        /// <summary>As AddOrderModifierItem(amount, ...), under the id given (Guid.Empty gives ArgumentOutOfRangeException) and
        /// with a comment (null for none). The amount and the modifier's rules are checked on submit.</summary>
        INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub productItem,
            string comment);

        /// <summary>Guid.Empty gives ArgumentOutOfRangeException.</summary>
        INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemStub compoundItem);

        /// <summary>A modifier of one component: from the splittable modifiers of the component's product.</summary>
        INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub component);

        /// <summary>Guid.Empty gives ArgumentOutOfRangeException.</summary>
        INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub component);
    }
}
