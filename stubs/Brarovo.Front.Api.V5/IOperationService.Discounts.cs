// Stand-in for the Front's plugin API contract, version 5: the operation service (discount types, cards, discounts of an order).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Every discount and increase type of the settings, deleted and switched-off ones included.</summary>
        IReadOnlyList<IDiscountType> GetDiscountTypes();

        IDiscountType GetDiscountTypeById(Guid discountTypeId);

        IReadOnlyList<IPriceCategory> GetPriceCategories();

        /// <summary>Creates the card with this number, or changes the one that has it. It carries exactly one of a price
        /// category and a discount type: a null number or owner gives ArgumentNullException, neither or both of the two
        /// InvalidOperationException.</summary>
        IDiscountCard CreateOrUpdateDiscountCard(string cardNumber, string ownerName, IPriceCategory priceCategory, IDiscountType discountType);

        IDiscountCard GetDiscountCardById(Guid discountCardId);

        /// <summary>Adds a flexible-sum discount or increase: a sum of 0 or less gives ConstraintViolationException, one
        /// above 999999999999999 ArgumentOutOfRangeException.</summary>
        void AddFlexibleSumDiscount(decimal sum, IDiscountType discountType, IOrder order, ICredentials credentials);

        /// <summary>Adds the discount that the card carries; <paramref name="cardNumber"/> is the number shown and must be
        /// the card's (EntityUsingException otherwise, as for a card without a discount).</summary>
        void AddDiscountByCardNumber(string cardNumber, IOrder order, IDiscountCard discountCard, ICredentials credentials);

        void DeleteDiscount(IDiscountItem discount, IOrder order, ICredentials credentials);

        /// <summary>Serves a printed item.</summary>
        void ServeOrderCookingItem(IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials);
    }
}
