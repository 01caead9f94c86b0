// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (discounts of an order part).
using System;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IDiscountType GetDiscountTypeById(Guid discountTypeId);

        IDiscountCard GetDiscountCardById(Guid discountCardId);

        /// <summary>Adds a flexible-sum discount or increase: the sum is above 0 and at most 999999999999999
        /// (ArgumentOutOfRangeException otherwise).</summary>
        void AddFlexibleSumDiscount(decimal sum, IDiscountType discountType, IOrder order, ICredentials credentials);

        /// <summary>Adds the discount that the card carries; <paramref name="cardNumber"/> is the number shown and must be
        /// the card's (EntityUsingException otherwise, as for a card without a discount).</summary>
        void AddDiscountByCardNumber(string cardNumber, IOrder order, IDiscountCard discountCard, ICredentials credentials);

        void AddFlexibleSumDiscountByCardNumber(string cardNumber, decimal sum, IOrder order, IDiscountCard discountCard, ICredentials credentials);

        void DeleteDiscount(IDiscountItem discount, IOrder order, ICredentials credentials);
    }
}
