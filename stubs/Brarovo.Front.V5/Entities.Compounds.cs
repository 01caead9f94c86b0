// Front stand-in: the snapshots of compound items, their components and templates that API version 5 hands to a suite.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class CompoundItemEntity : ItemEntity, IOrderCompoundItem
    {
        public CompoundItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(restaurant, order, item)
        {
            var primary = item.Components.FirstOrDefault(c => c.IsPrimary);
            var secondary = item.Components.FirstOrDefault(c => !c.IsPrimary);
            PrimaryComponent = primary == null ? null : new ComponentEntity(restaurant, order, item, primary);
            SecondaryComponent = secondary == null ? null : new ComponentEntity(restaurant, order, item, secondary);
            CommonModifiers = item.Modifiers.Where(modifier => modifier.ComponentId == null)
                .Select(modifier => new ModifierItemEntity(restaurant, order, modifier)).ToList<IOrderModifierItem>();
        }

        public IOrderCompoundItemComponent PrimaryComponent { get; }
        public IOrderCompoundItemComponent SecondaryComponent { get; }
        public IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }

    internal sealed class ComponentEntity : Snapshot, IOrderCompoundItemComponent
    {
        public ComponentEntity(Restaurant restaurant, Order order, OrderItem item, Component component) : base(component.Id)
        {
            ItemId = item.Id;
            Product = new ProductEntity(restaurant, restaurant.Product(component.ProductId));
            Price = component.Price;
            Cost = item.ComponentCost(component);
            TaxPercent = component.TaxPercent;
            Modifiers = item.Modifiers.Where(modifier => modifier.ComponentId == component.Id)
                .Select(modifier => new ModifierItemEntity(restaurant, order, modifier)).ToList<IOrderModifierItem>();
        }

        /// <summary>The compound item the component belongs to.</summary>
        public Guid ItemId { get; }
        public IProduct Product { get; }
        public decimal Price { get; }
        public decimal Cost { get; }
        public decimal? TaxPercent { get; }
        public IReadOnlyList<IOrderModifierItem> Modifiers { get; }
    }

    internal sealed class CompoundTemplateEntity : Snapshot, ICompoundItemTemplate
    {
        private readonly Restaurant restaurant;
        private readonly Product product;

        public CompoundTemplateEntity(Restaurant restaurant, Product product) : base(product.Id)
        {
            this.restaurant = restaurant;
            this.product = product;
            Scale = new ScaleEntity(restaurant.Scales.First(scale => scale.Id == product.ScaleId));
        }

        public IProductScale Scale { get; }

        private ModifierScheme Scheme => product.Modifiers ?? new ModifierScheme();

        public IReadOnlyList<IGroupModifier> GetGroupModifiers(bool splittable)
        {
            return Scheme.GroupModifiers.Where(group => group.IsSplittable == splittable)
                .Select(group => new GroupModifierEntity(restaurant, group)).ToList<IGroupModifier>();
        }

        public IReadOnlyList<ISimpleModifier> GetSimpleModifiers(bool splittable)
        {
            return Scheme.SimpleModifiers.Where(rule => rule.IsSplittable == splittable)
                .Select(rule => new SimpleModifierEntity(restaurant, rule)).ToList<ISimpleModifier>();
        }
    }

    internal sealed class TemplatedModifierParamsEntity : RemoteObject, ITemplatedModifierParams
    {
        public TemplatedModifierParamsEntity(Restaurant restaurant, ModifierRule rule)
        {
            ProductGroup = rule.GroupId == null ? null : new ProductGroupEntity(restaurant.ProductGroup(rule.GroupId.Value));
            Product = new ProductEntity(restaurant, restaurant.Product(rule.ProductId));
            DefaultAmount = rule.DefaultAmount;
        }

        public IProductGroup ProductGroup { get; }
        public IProduct Product { get; }
        public int DefaultAmount { get; }
    }
}
