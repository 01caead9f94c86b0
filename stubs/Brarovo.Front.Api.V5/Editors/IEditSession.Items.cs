// Stand-in for the Front's plugin API contract, version 5: the edit session (product items, amounts, modifiers).
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        /// <summary>An amount outside 0.001 to 999.999 or off the 0.001 step, a product that is not on sale or is a
        /// rate, or a billed order gives ConstraintViolationException; a deleted product
        /// CannotAddInactiveProductException.</summary>
        INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize = null);

        /// <summary>As the overload without id, with the item's id chosen by the caller; Guid.Empty gives
        /// ArgumentOutOfRangeException.</summary>
        INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize = null);

        /// <summary>Same amount rules as AddOrderProductItem; refused (ConstraintViolationException) once the
        /// item is cooking or the order billed.</summary>
        void ChangeOrderCookingItemAmount(decimal amount, IOrderCookingItemStub cookingItem, IOrderStub order);

        /// <summary>A null product group adds a simple modifier, else a part of that group modifier.</summary>
        INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub productItem);

        /// <summary>A null product group adds a simple modifier, else a part of that group modifier.</summary>
        INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemStub compoundItem);
    }
}
