// Front stand-in: modifiers of order items, checked against the modifier scheme of the item's product.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>A modifier amount is a whole number from 1 to 999.</summary>
        public static void CheckModifierAmount(int amount)
        {
            if (amount <= 0 || amount >= MaxAmount)
                throw new ArgumentOutOfRangeException(nameof(amount), amount, "A modifier amount is 1 to " + (MaxAmount - 1) + ".");
        }

        public ProductGroup ProductGroup(Guid groupId)
        {
            return ProductGroups.FirstOrDefault(group => group.Id == groupId) ?? throw new Fault(FaultKind.EntityNotFound, "No such product group.");
        }

        /// <summary>Adds a modifier to an item that is not printed (to one of its components when
        /// <paramref name="componentId"/> is given). The modifier must be in the scheme of the item's product (or the
        /// component's) as a simple modifier or in the group named; it stands once per item and within its maximum.</summary>
        public ModifierItem AddModifier(User user, Guid orderId, Guid itemId, Guid modifierId, Guid productId, Guid? groupId, int amount, Guid? componentId = null)
        {
            CheckId(modifierId, nameof(modifierId));
            CheckModifierAmount(amount);
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(!item.IsPrinted, "A printed item takes no new modifiers.");
            var product = Product(productId);
            if (groupId != null)
                ProductGroup(groupId.Value);
            Fault.Check(item.Modifiers.All(m => m.Id != modifierId), "A modifier with this id exists.");
            var rule = Rule(item, productId, groupId, componentId);
            Fault.Check(!item.Modifiers.Any(m => m.ProductId == productId && m.GroupId == groupId && m.ComponentId == componentId),
                "The item has this modifier already; change its amount instead.");
            Fault.Check(amount <= rule.MaxAmount, "The modifier amount is above its maximum.");
            var groupRule = GroupRule(item, groupId, componentId);
            if (groupRule != null)
                Fault.Check(GroupAmount(item, groupId, componentId) + amount <= groupRule.MaxAmount, "The group's amount is above its maximum.");
            var modifier = new ModifierItem
            {
                Id = modifierId,
                ProductId = productId,
                GroupId = groupId,
                ComponentId = componentId,
                Amount = amount,
                DependsOnItemAmount = rule.DependsOnItemAmount,
                Price = ModifierPrice(order, item, product, rule),
                TaxPercent = TaxPercent(order, product),
            };
            item.Modifiers.Add(modifier);
            return modifier;
        }

        /// <summary>The price of a modifier: as the template of the item's product sets it for the item's size, else the
        /// modifier's own price.</summary>
        public decimal ModifierPrice(Order order, OrderItem item, Product product, ModifierRule rule)
        {
            if (item.SizeId != null && rule.SizePrices.TryGetValue(item.SizeId.Value, out var sizePrice))
                return sizePrice;
            return rule.Price ?? Price(order, product, item.SizeId);
        }

        private ModifierRule Rule(OrderItem item, Guid productId, Guid? groupId, Guid? componentId)
        {
            var scheme = Scheme(item, componentId);
            if (scheme == null)
            {
                // A product seeded without a scheme takes any modifier product as a simple modifier.
                Fault.Check(Product(productId).Kind == ProductKind.Modifier, "The product is not a modifier.");
                return new ModifierRule { ProductId = productId, GroupId = groupId, MaxAmount = (int)MaxAmount - 1 };
            }
            return scheme.Find(productId, groupId, componentId != null)
                ?? throw new Fault(FaultKind.EntityNotFound, groupId == null
                    ? "The product takes no such simple modifier here."
                    : "The group modifier has no such child here.");
        }

        private ModifierGroupRule GroupRule(OrderItem item, Guid? groupId, Guid? componentId)
        {
            return groupId == null ? null : Scheme(item, componentId)?.Group(groupId.Value, componentId != null);
        }

        /// <summary>The scheme that a modifier of the item (or of one of its components) is checked against.</summary>
        private ModifierScheme Scheme(OrderItem item, Guid? componentId)
        {
            if (componentId == null)
                return Product(item.ProductId).Modifiers;
            var component = item.Components.FirstOrDefault(c => c.Id == componentId) ?? throw new Fault(FaultKind.EntityNotFound, "The item has no such component.");
            return Product(component.ProductId).Modifiers;
        }

        private static int GroupAmount(OrderItem item, Guid? groupId, Guid? componentId, Guid? except = null)
        {
            return item.Modifiers.Where(m => m.GroupId == groupId && m.ComponentId == componentId && m.Id != except).Sum(m => m.Amount);
        }

        /// <summary>The order an item belongs to.</summary>
        public Order OrderOf(OrderItem item)
        {
            return State.Orders.Values.First(order => order.Items.Contains(item));
        }

        public ModifierItem Modifier(OrderItem item, Guid modifierId)
        {
            return item.Modifiers.FirstOrDefault(m => m.Id == modifierId) ?? throw new Fault(FaultKind.EntityNotFound, "The item has no such modifier.");
        }

        public void ChangeModifierAmount(User user, Guid orderId, Guid itemId, Guid modifierId, int amount)
        {
            CheckModifierAmount(amount);
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(!item.IsPrinted, "The modifiers of a printed item cannot change.");
            var modifier = Modifier(item, modifierId);
            var rule = Rule(item, modifier.ProductId, modifier.GroupId, modifier.ComponentId);
            Fault.Check(amount <= rule.MaxAmount, "The modifier amount is above its maximum.");
            Fault.Check(amount >= rule.MinAmount, "The modifier amount is below its minimum.");
            var groupRule = GroupRule(item, modifier.GroupId, modifier.ComponentId);
            if (groupRule != null)
            {
                var groupAmount = GroupAmount(item, modifier.GroupId, modifier.ComponentId, modifier.Id) + amount;
                Fault.Check(groupAmount <= groupRule.MaxAmount && groupAmount >= groupRule.MinAmount, "The group's amount is out of its range.");
            }
            modifier.Amount = amount;
        }

        /// <summary>Deletes a modifier of an item that is not printed; a mandatory one (minimum above zero, alone or as
        /// its group's) stays.</summary>
        public void DeleteModifier(User user, Guid orderId, Guid itemId, Guid modifierId)
        {
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(!item.IsPrinted, "The modifiers of a printed item cannot change.");
            var modifier = Modifier(item, modifierId);
            var rule = Rule(item, modifier.ProductId, modifier.GroupId, modifier.ComponentId);
            Fault.Check(rule.MinAmount == 0, "The modifier is mandatory.");
            var groupRule = GroupRule(item, modifier.GroupId, modifier.ComponentId);
            if (groupRule != null)
                Fault.Check(GroupAmount(item, modifier.GroupId, modifier.ComponentId, modifier.Id) >= groupRule.MinAmount, "The group's amount would fall below its minimum.");
            item.Modifiers.Remove(modifier);
        }

        /// <summary>Checks that a new item carries the modifiers its scheme requires (a minimum above zero), on the item
        /// and on each component.</summary>
        public void CheckRequiredModifiers(Guid orderId, Guid itemId)
        {
            var order = Order(orderId);
            var item = order.Item(itemId);
            if (item == null || item.IsDeleted)
                return;
            CheckRequiredModifiers(item, null);
            foreach (var component in item.Components)
                CheckRequiredModifiers(item, component.Id);
        }

        private void CheckRequiredModifiers(OrderItem item, Guid? componentId)
        {
            var scheme = Scheme(item, componentId);
            if (scheme == null)
                return;
            var splittable = componentId != null;
            foreach (var rule in scheme.SimpleModifiers.Where(rule => rule.IsSplittable == splittable && rule.MinAmount > 0))
                Fault.Check(item.Modifiers.Where(m => m.ComponentId == componentId && m.GroupId == null && m.ProductId == rule.ProductId).Sum(m => m.Amount) >= rule.MinAmount,
                    "A mandatory modifier is missing: " + Product(rule.ProductId).Name);
            foreach (var group in scheme.GroupModifiers.Where(group => group.IsSplittable == splittable))
            {
                Fault.Check(GroupAmount(item, group.GroupId, componentId) >= group.MinAmount, "A mandatory group modifier is missing: " + ProductGroup(group.GroupId).Name);
                foreach (var rule in group.Children.Where(rule => rule.MinAmount > 0))
                    Fault.Check(item.Modifiers.Where(m => m.ComponentId == componentId && m.GroupId == group.GroupId && m.ProductId == rule.ProductId).Sum(m => m.Amount) >= rule.MinAmount,
                        "A mandatory modifier is missing: " + Product(rule.ProductId).Name);
            }
        }
    }
}
