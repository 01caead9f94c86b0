// Stand-in for the Front's plugin API contract, version 5: the operation service (clients, discount types, price categories).
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Orders;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IReadOnlyList<IDiscountType> GetDiscountTypes();

        IReadOnlyList<IPriceCategory> GetPriceCategories();
    }
}
