// Front stand-in: the discounts of an order and serving, for API version 6 (or 7), mapped onto the restaurant.
using System;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IDiscountType GetDiscountTypeById(Guid discountTypeId)
        {
            return Read(() => DiscountTypeEntity.Of(restaurant.DiscountType(discountTypeId)));
        }

        public IDiscountCard GetDiscountCardById(Guid discountCardId)
        {
            return Read(() => new DiscountCardEntity(restaurant, restaurant.DiscountCard(discountCardId)));
        }

        public void AddFlexibleSumDiscount(decimal sum, IDiscountType discountType, IOrder order, ICredentials credentials)
        {
            var typeId = Id(discountType, nameof(discountType));
            var orderId = Id(order, nameof(order));
            Restaurant.CheckDiscountSum(sum);
            Change(credentials, user => restaurant.AddDiscount(user, orderId, typeId, sum));
        }

        public void AddDiscountByCardNumber(string cardNumber, IOrder order, IDiscountCard discountCard, ICredentials credentials)
        {
            AddByCard(cardNumber, null, order, discountCard, credentials);
        }

        public void AddFlexibleSumDiscountByCardNumber(string cardNumber, decimal sum, IOrder order, IDiscountCard discountCard, ICredentials credentials)
        {
            Restaurant.CheckDiscountSum(sum);
            AddByCard(cardNumber, sum, order, discountCard, credentials);
        }

        private void AddByCard(string cardNumber, decimal? sum, IOrder order, IDiscountCard discountCard, ICredentials credentials)
        {
            if (cardNumber == null)
                throw new ArgumentNullException(nameof(cardNumber));
            var orderId = Id(order, nameof(order));
            var cardId = Id(discountCard, nameof(discountCard));
            Change(credentials, user => restaurant.AddDiscountByCard(user, orderId, cardNumber, cardId, sum));
        }

        public void DeleteDiscount(IDiscountItem discount, IOrder order, ICredentials credentials)
        {
            var discountId = Id(discount, nameof(discount));
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.DeleteDiscount(user, orderId, discountId));
        }
    }
}
