// Front stand-in: the snapshots of modifiers that API version 5 hands to a suite.
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal partial class ProductItemEntity
    {
        public IReadOnlyList<ISimpleModifier> AvailableSimpleModifiers { get; private set; }
        public IReadOnlyList<IGroupModifier> AvailableGroupModifiers { get; private set; }
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; private set; }

        private void SetModifiers(Restaurant restaurant, Order order, OrderItem item)
        {
            var scheme = restaurant.Product(item.ProductId).Modifiers ?? new ModifierScheme();
            AvailableSimpleModifiers = scheme.SimpleModifiers.Where(rule => !rule.IsSplittable)
                .Select(rule => new SimpleModifierEntity(restaurant, rule)).ToList<ISimpleModifier>();
            AvailableGroupModifiers = scheme.GroupModifiers.Where(group => !group.IsSplittable)
                .Select(group => new GroupModifierEntity(restaurant, group)).ToList<IGroupModifier>();
            AssignedModifiers = item.Modifiers.Where(modifier => modifier.ComponentId == null)
                .Select(modifier => new ModifierItemEntity(restaurant, order, modifier)).ToList<IOrderModifierItem>();
        }
    }

    internal sealed partial class ModifierItemEntity
    {
        private void SetAmounts(Restaurant restaurant, Order order, ModifierItem modifier)
        {
            var item = order.Items.First(i => i.Modifiers.Contains(modifier));
            Product = new ProductEntity(restaurant, restaurant.Product(modifier.ProductId));
            Amount = item.ModifierAmount(modifier);
            Cost = item.ModifierCost(modifier);
        }

        public IProduct Product { get; private set; }
        public decimal Amount { get; private set; }
        public decimal Cost { get; private set; }
    }

    internal sealed class SimpleModifierEntity : Snapshot, ISimpleModifier
    {
        public SimpleModifierEntity(Restaurant restaurant, ModifierRule rule) : base(rule.ProductId)
        {
            Product = new ProductEntity(restaurant, restaurant.Product(rule.ProductId));
            DefaultAmount = rule.DefaultAmount;
            MaximumAmount = rule.MaxAmount;
        }

        public IProduct Product { get; }
        public int DefaultAmount { get; }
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
