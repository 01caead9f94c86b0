// Front stand-in: discount types and discount cards of API version 6 (or 7), mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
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

        public IDiscountCard CreateDiscountCard(string cardNumber, string ownerName, IPriceCategory priceCategory, IDiscountType discountType)
        {
            var priceCategoryId = OptionalId(priceCategory);
            var discountTypeId = OptionalId(discountType);
            return restaurant.Submit(() => new DiscountCardEntity(restaurant, restaurant.CreateDiscountCard(cardNumber, ownerName, priceCategoryId, discountTypeId)));
        }

#if V7
        public IDiscountCard UpdateDiscountCard(Guid discountCardId, string ownerName, IPriceCategory priceCategory, IDiscountType discountType)
        {
            string cardNumber = null;
#else
        public IDiscountCard UpdateDiscountCard(Guid discountCardId, string cardNumber, string ownerName, IPriceCategory priceCategory, IDiscountType discountType)
        {
            if (cardNumber == null)
                throw new ArgumentNullException(nameof(cardNumber));
#endif
            var priceCategoryId = OptionalId(priceCategory);
            var discountTypeId = OptionalId(discountType);
            return restaurant.Submit(() => new DiscountCardEntity(restaurant,
                restaurant.UpdateDiscountCard(discountCardId, cardNumber, ownerName, priceCategoryId, discountTypeId)));
        }

        public IDiscountCard SearchDiscountCardByNumber(string cardNumber)
        {
            return Read(() =>
            {
                var card = restaurant.FindDiscountCard(cardNumber);
                return card == null ? null : new DiscountCardEntity(restaurant, card);
            });
        }

        private static Guid? OptionalId(object entity)
        {
            return entity == null ? (Guid?)null : Id(entity, nameof(entity));
        }
    }
}
