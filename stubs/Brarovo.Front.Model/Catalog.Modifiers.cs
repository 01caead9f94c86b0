// Front stand-in: the modifier scheme of a product: which modifiers it takes, alone (simple) or from a group, and in
// what amounts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    /// <summary>One modifier a product takes: a simple one (GroupId null) or one child of a group modifier.</summary>
    [Serializable]
    public sealed class ModifierRule
    {
        public Guid ProductId;
        public Guid? GroupId;
        public int MinAmount;
        public int MaxAmount;
        public int DefaultAmount;
        /// <summary>The amount is per unit of the item: it follows the item's amount.</summary>
        public bool DependsOnItemAmount;
        /// <summary>For a compound: the modifier goes on a component (a half), not on the whole item.</summary>
        public bool IsSplittable;
        /// <summary>The price the template sets for the modifier per size of the item; else <see cref="Price"/>.</summary>
        public Dictionary<Guid, decimal> SizePrices = new Dictionary<Guid, decimal>();
        /// <summary>The price the template sets for the modifier whatever the size; null: the modifier's own price.</summary>
        public decimal? Price;
    }

    /// <summary>A group modifier a product takes: a product group with the amounts the group's children may sum to.</summary>
    [Serializable]
    public sealed class ModifierGroupRule
    {
        public Guid GroupId;
        public int MinAmount;
        public int MaxAmount;
        public bool IsSplittable;
        public List<ModifierRule> Children = new List<ModifierRule>();
    }

    [Serializable]
    public sealed class ModifierScheme
    {
        public List<ModifierRule> SimpleModifiers = new List<ModifierRule>();
        public List<ModifierGroupRule> GroupModifiers = new List<ModifierGroupRule>();

        public ModifierRule Find(Guid productId, Guid? groupId, bool splittable)
        {
            if (groupId == null)
                return SimpleModifiers.FirstOrDefault(rule => rule.ProductId == productId && rule.IsSplittable == splittable);
            var group = Group(groupId.Value, splittable);
            return group?.Children.FirstOrDefault(rule => rule.ProductId == productId);
        }

        public ModifierGroupRule Group(Guid groupId, bool splittable)
        {
            return GroupModifiers.FirstOrDefault(group => group.GroupId == groupId && group.IsSplittable == splittable);
        }
    }
}
