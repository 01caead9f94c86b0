// Stand-in for the Front's plugin API contract, version 5: the operation service (cooking groups part).
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Groups two or more unprinted neighbouring items of one guest to be cooked together; a null gives
        /// ArgumentNullException, a list that is not such items ArgumentException, items not neighbours or grouped
        /// already ConstraintViolationException.</summary>
        void GroupOrderCookingItems(IReadOnlyList<IOrderCookingItem> orderCookingItems, IOrder order, ICredentials credentials);

        /// <summary>Breaks up a cooking group: the list must be the whole group, unprinted, else ArgumentException.</summary>
        void UngroupOrderCookingItems(IReadOnlyList<IOrderCookingItem> orderCookingItems, IOrder order, ICredentials credentials);

        /// <summary>The order's cooking groups, each with its items in the order's order.</summary>
        IReadOnlyList<IReadOnlyList<IOrderCookingItem>> GetOrderItemProductGroups(IOrder order);
    }
}
