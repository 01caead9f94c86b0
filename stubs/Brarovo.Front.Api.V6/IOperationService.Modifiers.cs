// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (modifiers part).
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IProductGroup GetProductGroupById(Guid productGroupId);

        /// <summary>An amount below 1 or above 999 gives ArgumentOutOfRangeException; one outside the modifier's minimum
        /// and maximum, or a printed item, ConstraintViolationException.</summary>
        void ChangeOrderModifierItemAmount(int amount, IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials);

        /// <summary>A mandatory modifier, or one of a printed item, gives ConstraintViolationException.</summary>
        void DeleteOrderModifierItem(IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials);
    }
}
