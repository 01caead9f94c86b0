// Front stand-in: the snapshots of modifiers that API version 6 (or 7) hands to a suite.
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal partial class ProductItemEntity
    {
        public decimal Price { get; private set; }
        public IReadOnlyList<ISimpleModifier> AvailableSimpleModifiers { get; private set; }
        public IReadOnlyList<IGroupModifier> AvailableGroupModifiers { get; private set; }
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; private set; }

        private void SetModifiers(Restaurant restaurant, Order order, OrderItem item)
        {
            Price = item.Price;
            var scheme = restaurant.Product(item.ProductId).Modifiers ?? new ModifierScheme();
            AvailableSimpleModifiers = scheme.SimpleModifiers.Where(rule => !rule.IsSplittable)
                .Select(rule => new SimpleModifierEntity(restaurant, rule)).ToList<ISimpleModifier>();
            AvailableGroupModifiers = scheme.GroupModifiers.Where(group => !group.IsSplittable)
                .Select(group => new GroupModifierEntity(restaurant, group)).ToList<IGroupModifier>();
            AssignedModifiers = item.Modifiers.Where(modifier => modifier.ComponentId == null)
                .Select(modifier => new ModifierItemEntity(restaurant, item, modifier)).ToList<IOrderModifierItem>();
        }
    }

    internal sealed class ModifierItemEntity : Snapshot, IOrderModifierItem
    {
        public ModifierItemEntity(Restaurant restaurant, OrderItem item, ModifierItem modifier) : base(modifier.Id)
        {
            Product = new ProductEntity(restaurant, restaurant.Product(modifier.ProductId));
            Amount = item.ModifierAmount(modifier);
            Price = modifier.Price;
            Cost = item.ModifierCost(modifier);
            TaxPercent = modifier.TaxPercent;
            ResultSum = restaurant.ResultSums(restaurant.OrderOf(item)).Of(modifier.Id);
        }

        /// <summary>Price x amount after the order's discounts and increases.</summary>
        public decimal ResultSum { get; }

        public IProduct Product { get; }
        public decimal Amount { get; }
        public decimal Price { get; }
        public decimal Cost { get; }
        public decimal? TaxPercent { get; }
    }

    internal sealed class SimpleModifierEntity : Snapshot, ISimpleModifier
    {
        public SimpleModifierEntity(Restaurant restaurant, ModifierRule rule) : base(rule.ProductId)
        {
            Product = new ProductEntity(restaurant, restaurant.Product(rule.ProductId));
            DefaultAmount = rule.DefaultAmount;
            MinimumAmount = rule.MinAmount;
            MaximumAmount = rule.MaxAmount;
        }

        public IProduct Product { get; }
        public int DefaultAmount { get; }
        public int MinimumAmount { get; }
        public int MaximumAmount { get; }
    }

    internal sealed partial class GroupModifierEntity
    {
        /// <summary>A group modifier as a product's scheme has it: the children the scheme names, with their amounts.</summary>
        public GroupModifierEntity(Restaurant restaurant, ModifierGroupRule rule) : base(rule.GroupId)
        {
            ProductGroup = new ProductGroupEntity(restaurant.ProductGroup(rule.GroupId));
            Items = rule.Children.Select(child => new ChildModifierEntity(new ProductEntity(restaurant, restaurant.Product(child.ProductId)), child))
                .ToList<IChildModifier>();
        }
    }
}
