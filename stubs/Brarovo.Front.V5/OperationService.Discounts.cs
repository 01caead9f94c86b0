// Front stand-in: discount types, discount cards and the discounts of an order for API version 5, mapped onto the
// restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IReadOnlyList<IDiscountType> GetDiscountTypes()
        {
            return Read(() => restaurant.DiscountTypes.Select(type => DiscountTypeEntity.Of(type)).ToList<IDiscountType>());
        }

        public IDiscountType GetDiscountTypeById(Guid discountTypeId)
        {
            return Read(() => DiscountTypeEntity.Of(restaurant.DiscountType(discountTypeId)));
        }

        public IReadOnlyList<IPriceCategory> GetPriceCategories()
        {
            return Read(() => restaurant.PriceCategories.Select(category => new PriceCategoryEntity(category)).ToList<IPriceCategory>());
        }

        /// <summary>Version 5 has one call for both: the number picks the card to change, else a new card gets it.</summary>
        public IDiscountCard CreateOrUpdateDiscountCard(string cardNumber, string ownerName, IPriceCategory priceCategory, IDiscountType discountType)
        {
            if (cardNumber == null)
                throw new ArgumentNullException(nameof(cardNumber));
            var priceCategoryId = OptionalId(priceCategory);
            var discountTypeId = OptionalId(discountType);
            return restaurant.Submit(() =>
            {
                var existing = restaurant.FindDiscountCard(cardNumber);
                var card = existing == null
                    ? restaurant.CreateDiscountCard(cardNumber, ownerName, priceCategoryId, discountTypeId)
                    : restaurant.UpdateDiscountCard(existing.Id, cardNumber, ownerName, priceCategoryId, discountTypeId);
                return new DiscountCardEntity(restaurant, card);
            });
        }

        public IDiscountCard GetDiscountCardById(Guid discountCardId)
        {
            return Read(() => new DiscountCardEntity(restaurant, restaurant.DiscountCard(discountCardId)));
        }

        /// <summary>Version 5 refuses a sum of 0 or less as a broken rule, and only a too large one as out of range.</summary>
        public void AddFlexibleSumDiscount(decimal sum, IDiscountType discountType, IOrder order, ICredentials credentials)
        {
            var typeId = Id(discountType, nameof(discountType));
            var orderId = Id(order, nameof(order));
            Fault.Check(sum > 0, "A discount sum is above 0.");
            Restaurant.CheckDiscountSum(sum);
            Change(credentials, user => restaurant.AddDiscount(user, orderId, typeId, sum));
        }

        public void AddDiscountByCardNumber(string cardNumber, IOrder order, IDiscountCard discountCard, ICredentials credentials)
        {
            if (cardNumber == null)
                throw new ArgumentNullException(nameof(cardNumber));
            var orderId = Id(order, nameof(order));
            var cardId = Id(discountCard, nameof(discountCard));
            Change(credentials, user => restaurant.AddDiscountByCard(user, orderId, cardNumber, cardId, environment: SuiteEnvironment.V5));
        }

        public void DeleteDiscount(IDiscountItem discount, IOrder order, ICredentials credentials)
        {
            var discountId = Id(discount, nameof(discount));
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.DeleteDiscount(user, orderId, discountId));
        }
    }
}
