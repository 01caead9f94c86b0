// Front stand-in: the snapshots of discount types, discount cards and an order's discounts for API version 6 (or 7).
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Model;
using Model = Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    /// <summary>One object per discount type, handed out every time: a suite compares discount types with ==, which holds
    /// for two proxies only when they stand for the same server object.</summary>
    internal sealed class DiscountTypeEntity : Snapshot, IDiscountType
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<System.Guid, DiscountTypeEntity> Entities =
            new System.Collections.Concurrent.ConcurrentDictionary<System.Guid, DiscountTypeEntity>();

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
            if (card.DiscountTypeId != null)
                DiscountType = DiscountTypeEntity.Of(restaurant.DiscountType(card.DiscountTypeId.Value));
            if (card.PriceCategoryId != null)
                PriceCategory = new PriceCategoryEntity(restaurant.PriceCategories.Find(category => category.Id == card.PriceCategoryId));
        }

        public string CardNumber { get; }
        public string OwnerName { get; }
        public IDiscountType DiscountType { get; }
        public IPriceCategory PriceCategory { get; }
    }
}

namespace Brarovo.Front.Service
{
    internal sealed class DiscountItemEntity : Snapshot, Brarovo.Front.Api.Data.Orders.IDiscountItem
    {
        public DiscountItemEntity(Restaurant restaurant, OrderDiscount discount) : base(discount.Id)
        {
            DiscountType = DiscountTypeEntity.Of(restaurant.DiscountType(discount.DiscountTypeId));
        }

        public Brarovo.Front.Api.Data.Orders.IDiscountType DiscountType { get; }
    }
}
