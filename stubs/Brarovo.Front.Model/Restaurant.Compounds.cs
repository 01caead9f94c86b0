// Front stand-in: compound items (a pizza of one or two halves): components, their prices, sizes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public const int MaxComponents = 2;

        /// <summary>Adds a component (a half) to a compound item that is not printed: a compound product of the same
        /// scale; one primary component and at most one secondary one.</summary>
        public Component AddComponent(User user, Guid orderId, Guid itemId, Guid componentId, Guid productId, bool isPrimary)
        {
            CheckId(componentId, nameof(componentId));
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            var compound = Product(item.ProductId);
            Fault.Check(compound.Kind == ProductKind.Compound, "Only a compound item takes components.");
            Fault.Check(!item.IsPrinted, "A printed item takes no new components.");
            var product = Product(productId);
            Fault.Check(product.Kind == ProductKind.Compound && product.ScaleId == compound.ScaleId, "The component is not a compound product of the item's scale.");
            Fault.Check(item.Components.All(c => c.Id != componentId), "A component with this id exists.");
            if (isPrimary)
                Fault.Check(item.Components.All(c => !c.IsPrimary), "The item has a primary component already.");
            else
                Fault.Check(item.Components.All(c => c.IsPrimary), "The item has a secondary component already.");
            var component = new Component
            {
                Id = componentId,
                ProductId = productId,
                IsPrimary = isPrimary,
                Price = Price(order, product, item.SizeId),
                TaxPercent = TaxPercent(order, product),
            };
            item.Components.Add(component);
            // Primary first: the order of the components is the order of their shares.
            item.Components.Sort((a, b) => b.IsPrimary.CompareTo(a.IsPrimary));
            return component;
        }

        /// <summary>What a new compound item must have once its submit is applied: exactly one primary component, at most
        /// one secondary one.</summary>
        public void CheckCompound(Guid orderId, Guid itemId)
        {
            var item = Order(orderId).Item(itemId);
            if (item == null || item.IsDeleted)
                return;
            Fault.Check(item.Components.Count > 0, "A compound item needs its components.");
            Fault.Check(item.Components.Count(c => c.IsPrimary) == 1, "A compound item needs one primary component.");
            Fault.Check(item.Components.Count <= MaxComponents, "A compound item has at most two components.");
        }

        public IEnumerable<ProductSize> Sizes => Scales.SelectMany(scale => scale.Sizes);

        public ProductSize Size(Guid sizeId)
        {
            return Sizes.FirstOrDefault(size => size.Id == sizeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such size.");
        }

        /// <summary>Changes the size of an item that is not printed; the size must belong to the product's scale. The
        /// prices of the item, its components and its modifiers follow the size.</summary>
        public void ChangeSize(User user, Guid orderId, Guid itemId, Guid? sizeId)
        {
            if (sizeId == null)
                throw new ArgumentNullException(nameof(sizeId));
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(!item.IsPrinted, "The size of a printed item cannot change.");
            var product = Product(item.ProductId);
            var scale = Scales.FirstOrDefault(s => s.Id == product.ScaleId);
            Fault.Check(scale != null && scale.Sizes.Any(size => size.Id == sizeId), "The size is not of the product's scale.");
            item.SizeId = sizeId;
            if (!item.HasOpenPriceSet)
                item.Price = Price(order, product, sizeId);
            foreach (var component in item.Components)
                component.Price = Price(order, Product(component.ProductId), sizeId);
            foreach (var modifier in item.Modifiers)
            {
                var rule = Scheme(item, modifier.ComponentId)?.Find(modifier.ProductId, modifier.GroupId, modifier.ComponentId != null);
                modifier.Price = rule == null ? Price(order, Product(modifier.ProductId), sizeId) : ModifierPrice(order, item, Product(modifier.ProductId), rule);
            }
        }

        /// <summary>The price of a product priced by size (one with size prices) in a size: 0 in a size it has no price
        /// for; null for no size or a product not priced by size.</summary>
        public static decimal? SizePrice(Product product, Guid? sizeId)
        {
            if (sizeId == null || product.SizePrices.Count == 0)
                return null;
            return product.SizePrices.TryGetValue(sizeId.Value, out var sizePrice) ? sizePrice : 0;
        }

        /// <summary>A product's price by size where it has size prices, else by the price category given, else its own.</summary>
        public decimal PriceOf(Product product, Guid? sizeId, Guid? priceCategoryId)
        {
            var sizePrice = SizePrice(product, sizeId);
            if (sizePrice != null)
                return sizePrice.Value;
            if (priceCategoryId != null && product.CategoryPrices.TryGetValue(priceCategoryId.Value, out var categoryPrice))
                return categoryPrice;
            return product.Price;
        }
    }
}
