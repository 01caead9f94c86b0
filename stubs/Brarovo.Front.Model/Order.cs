// Front stand-in: an order with its guests and items, as the restaurant keeps it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted,
    }

    public enum ItemStatus
    {
        Added,
        Printed,
        CookingStarted,
        Served,
    }

    [Serializable]
    public sealed class Order
    {
        public Guid Id;
        public int Number;
        public List<Guid> TableIds = new List<Guid>();
        public Guid WaiterId;
        public OrderStatus Status;
        public DateTime OpenTime;
        public DateTime? BillTime;
        public DateTime? CloseTime;
        public List<Guest> Guests = new List<Guest>();
        public List<OrderItem> Items = new List<OrderItem>();
        public Guid? OrderTypeId;
        public Guid? PriceCategoryId;
        public int? EstimatedGuestsCount;
        public Dictionary<string, string> ExternalData = new Dictionary<string, string>();

        public IEnumerable<OrderItem> ActiveItems => Items.Where(item => !item.IsDeleted);

        public decimal FullSum => ActiveItems.Sum(item => item.TotalCost);

        public Guest Guest(Guid guestId)
        {
            return Guests.FirstOrDefault(guest => guest.Id == guestId);
        }

        public OrderItem Item(Guid itemId)
        {
            return Items.FirstOrDefault(item => item.Id == itemId);
        }
    }

    [Serializable]
    public sealed class ModifierItem
    {
        public Guid Id;
        public Guid ProductId;
        public Guid? GroupId;
        /// <summary>The amount as added; per unit of the item when <see cref="DependsOnItemAmount"/>.</summary>
        public int Amount;
        public bool DependsOnItemAmount;
        /// <summary>For a modifier of a compound's component: that component.</summary>
        public Guid? ComponentId;
        public string Comment;
        public decimal Price;
        public decimal? TaxPercent;
    }

    [Serializable]
    public sealed class Component
    {
        public Guid Id;
        public Guid ProductId;
        public bool IsPrimary;
        /// <summary>The price of a whole item of this component's product in the item's size.</summary>
        public decimal Price;
        public decimal? TaxPercent;
    }

    [Serializable]
    public sealed class Guest
    {
        public Guid Id;
        public string Name;
    }

    [Serializable]
    public sealed class OrderItem
    {
        public Guid Id;
        public Guid ProductId;
        public Guid GuestId;
        public decimal Amount;
        public decimal Price;
        public decimal? TaxPercent;
        /// <summary>The course number: 0 is the VIP course, 1 the main course, then the second, third, fourth.</summary>
        public int Course = 1;
        public Guid? SizeId;
        public ItemStatus Status;
        public DateTime? PrintTime;
        public DateTime? CookingStartTime;
        public DateTime? ServeTime;
        public bool IsDeleted;
        public string Comment;
        public bool HasOpenPriceSet;
        public Guid? RemovalTypeId;
        public string RemovalComment;
        public bool IsWrittenOff;

        /// <summary>For a compound item: its components (halves), each with the tax of the compound.</summary>
        public List<Component> Components = new List<Component>();
        public List<ModifierItem> Modifiers = new List<ModifierItem>();

        /// <summary>Price times amount: the item alone, without its modifiers.</summary>
        public decimal Cost => Components.Count == 0 ? Price * Amount : Components.Sum(ComponentCost);

        /// <summary>A component's share of a compound item: its price times the amount, divided among the components.</summary>
        public decimal ComponentCost(Component component)
        {
            return component.Price * Amount / Components.Count;
        }

        /// <summary>The item with its modifiers.</summary>
        public decimal TotalCost => Cost + Modifiers.Sum(ModifierCost);

        public decimal ModifierAmount(ModifierItem modifier)
        {
            return modifier.DependsOnItemAmount ? modifier.Amount * Amount : modifier.Amount;
        }

        /// <summary>A modifier of a component is shared like the component: divided among the components.</summary>
        public decimal ModifierCost(ModifierItem modifier)
        {
            var cost = modifier.Price * ModifierAmount(modifier);
            return modifier.ComponentId != null && Components.Count > 0 ? cost / Components.Count : cost;
        }

        public bool IsPrinted => Status != ItemStatus.Added;
    }
}
