// Front stand-in: discount and increase types, discount cards and the discounts applied to an order.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public enum DiscountMode
    {
        /// <summary>A percent of each line it covers.</summary>
        Percent,
        /// <summary>A sum set in the settings, taken off (or added to) the order.</summary>
        FixedSum,
        /// <summary>A sum given when the discount is added.</summary>
        FlexibleSum,
    }

    /// <summary>A discount or increase type of the settings, and what it defines.</summary>
    [Serializable]
    public sealed class DiscountType
    {
        public Guid Id;
        public string Name;
        public DiscountMode Mode;
        /// <summary>The percent (Percent) or the sum (FixedSum); unused for FlexibleSum.</summary>
        public decimal Value;
        /// <summary>Adds to the sum instead of taking off.</summary>
        public bool IsIncrease;
        public bool IsActive = true;
        public bool IsDeleted;
        public bool CanApplyByCard;
        /// <summary>Only for delivery orders.</summary>
        public bool OnlyDelivery;
        /// <summary>Only for orders in the restaurant (not deliveries).</summary>
        public bool OnlyRestaurant;
        /// <summary>The sections whose orders may take it; empty: every section.</summary>
        public List<Guid> SectionIds = new List<Guid>();
        /// <summary>The products it covers; empty: every product.</summary>
        public List<Guid> ProductIds = new List<Guid>();
        /// <summary>Covers only the items chosen for it in the order.</summary>
        public bool IsSelective;
        /// <summary>Given by a flyer dish, never added to an order by hand.</summary>
        public bool IsFlyer;
        /// <summary>Takes effect only while the order's full sum reaches this.</summary>
        public decimal MinOrderSum;
    }

    /// <summary>A discount card: exactly one of a discount type and a price category.</summary>
    [Serializable]
    public sealed class DiscountCard
    {
        public Guid Id;
        public string Number;
        public string OwnerName;
        public Guid? DiscountTypeId;
        public Guid? PriceCategoryId;
    }

    /// <summary>A discount added to an order.</summary>
    [Serializable]
    public sealed class OrderDiscount
    {
        public Guid Id;
        public Guid DiscountTypeId;
        /// <summary>The sum of a flexible-sum discount.</summary>
        public decimal? Sum;
        /// <summary>The card it was added by, if any.</summary>
        public Guid? CardId;
        /// <summary>For a selective discount: the items it covers.</summary>
        public List<Guid> SelectedItemIds = new List<Guid>();
    }

    public sealed partial class State
    {
        public Dictionary<Guid, DiscountCard> DiscountCards = new Dictionary<Guid, DiscountCard>();
        /// <summary>The discounts of each order, in the order they were added.</summary>
        public Dictionary<Guid, List<OrderDiscount>> OrderDiscounts = new Dictionary<Guid, List<OrderDiscount>>();
    }
}
