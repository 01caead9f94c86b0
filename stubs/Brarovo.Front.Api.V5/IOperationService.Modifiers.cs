// Stand-in for the Front's plugin API contract, version 5: the operation service (modifiers of items and components, product groups).
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IProductGroup GetProductGroupById(Guid productGroupId);

        /// <summary>An amount below 1 or above 999 gives ArgumentOutOfRangeException; one outside the modifier's (or its
        /// group's) range, or a printed item, ConstraintViolationException.</summary>
        void ChangeOrderModifierItemAmount(int amount, IOrder order, IOrderProductItem productItem, IOrderModifierItem modifierItem, ICredentials credentials);

        /// <summary>A mandatory modifier or a printed item gives ConstraintViolationException.</summary>
        void DeleteOrderModifierItem(IOrder order, IOrderProductItem productItem, IOrderModifierItem modifierItem, ICredentials credentials);

        void DeleteOrderModifierItem(IOrder order, IOrderCompoundItemComponent component, IOrderModifierItem modifierItem, ICredentials credentials);
    }
}
