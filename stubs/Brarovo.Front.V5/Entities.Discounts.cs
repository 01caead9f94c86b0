// Front stand-in: the snapshots of discount types, discount cards, price categories and an order's discounts and sums
// for API version 5.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Model;
using Model = Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal partial class OrderEntity
    {
        private void SetDiscounts(Restaurant restaurant, Order order)
        {
            ResultSum = restaurant.ResultSums(order).Order;
            Discounts = restaurant.Discounts(order).Select(discount => new DiscountItemEntity(restaurant, discount)).ToList<IDiscountItem>();
        }

        public decimal ResultSum { get; private set; }
        public IReadOnlyList<IDiscountItem> Discounts { get; private set; }
    }

    internal partial class ProductItemEntity
    {
        private void SetSums(Restaurant restaurant, Order order, OrderItem item)
        {
            Price = item.Price;
            ResultSum = restaurant.ResultSums(order).Of(item.Id);
        }

        public decimal Price { get; private set; }
        public decimal ResultSum { get; private set; }
    }

    internal sealed partial class ModifierItemEntity
    {
        private void SetSums(Restaurant restaurant, Order order, ModifierItem modifier)
        {
            Price = modifier.Price;
            ResultSum = restaurant.ResultSums(order).Of(modifier.Id);
        }

        public decimal Price { get; private set; }
        public decimal ResultSum { get; private set; }
    }

    /// <summary>One object per discount type, handed out every time: a suite compares discount types with ==, which holds
    /// for two proxies only when they stand for the same server object.</summary>
    internal sealed class DiscountTypeEntity : Snapshot, IDiscountType
    {
        private static readonly ConcurrentDictionary<Guid, DiscountTypeEntity> Entities = new ConcurrentDictionary<Guid, DiscountTypeEntity>();

        public static DiscountTypeEntity Of(Model.DiscountType type)
        {
            return Entities.GetOrAdd(type.Id, _ => new DiscountTypeEntity(type));
        }

        private DiscountTypeEntity(Model.DiscountType type) : base(type.Id)
        {
            Name = type.Name;
            Deleted = type.IsDeleted;
            IsActive = type.IsActive;
            CanApplyByDiscountCard = type.CanApplyByCard;
            CanApplyByCardNumber = type.CanApplyByCard;
        }

        public string Name { get; }
        public bool Deleted { get; }
        public bool IsActive { get; }
        public bool CanApplyByDiscountCard { get; }
        public bool CanApplyByCardNumber { get; }
    }

    internal sealed class DiscountCardEntity : Snapshot, IDiscountCard
    {
        public DiscountCardEntity(Restaurant restaurant, Model.DiscountCard card) : base(card.Id)
        {
            CardNumber = card.Number;
            OwnerName = card.OwnerName;
            var discountTypeId = restaurant.CardDiscountTypeId(card, SuiteEnvironment.V5);
            if (discountTypeId != null)
                DiscountType = DiscountTypeEntity.Of(restaurant.DiscountType(discountTypeId.Value));
            if (card.PriceCategoryId != null)
                PriceCategory = new PriceCategoryEntity(restaurant.PriceCategories.Find(category => category.Id == card.PriceCategoryId));
        }

        public string CardNumber { get; }
        public string OwnerName { get; }
        public IDiscountType DiscountType { get; }
        public IPriceCategory PriceCategory { get; }
    }

    internal sealed class PriceCategoryEntity : Snapshot, IPriceCategory
    {
        public PriceCategoryEntity(PriceCategory category) : base(category.Id)
        {
            Name = category.Name;
        }

        public string Name { get; }
    }

    internal sealed class DiscountItemEntity : Snapshot, IDiscountItem
    {
        public DiscountItemEntity(Restaurant restaurant, OrderDiscount discount) : base(discount.Id)
        {
            DiscountType = DiscountTypeEntity.Of(restaurant.DiscountType(discount.DiscountTypeId));
        }

        public IDiscountType DiscountType { get; }
    }
}
