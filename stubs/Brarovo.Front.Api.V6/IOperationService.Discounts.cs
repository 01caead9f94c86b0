// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (discounts).
using System;
using Brarovo.Front.Api.Data.Discounts;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IDiscountType GetDiscountTypeById(Guid discountTypeId);

        /// <summary>Applies a discount to the whole order: the result sum falls by its percent of the full sum.</summary>
        void AddDiscount(IDiscountType discountType, IOrder order, ICredentials credentials);
    }
}
