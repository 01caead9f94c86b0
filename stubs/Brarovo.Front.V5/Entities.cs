// Front stand-in: the snapshots of restaurant entities that API version 5 hands to a suite, and how version 5
// names the restaurant's states.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Model;
using Model = Brarovo.Front.Model;
using OrderStatus = Brarovo.Front.Api.V5.Data.Orders.OrderStatus;

namespace Brarovo.Front.Service
{
    /// <summary>How version 5 names the restaurant's states.</summary>
    internal static partial class Map
    {
        public static OrderStatus Status(Order order)
        {
            switch (order.Status)
            {
                case Model.OrderStatus.Bill: return OrderStatus.BILL_CHEQUE_PRINTED;
                case Model.OrderStatus.Closed: return OrderStatus.Closed;
                default: return OrderStatus.New;
            }
        }

        /// <summary>Every printed item of a billed order is bill-printed.</summary>
        public static OrderItemStatus Status(Order order, OrderItem item)
        {
            if (item.IsPrinted && order.Status != Model.OrderStatus.New)
                return OrderItemStatus.BILL_CHECK_PRINTED;
            switch (item.Status)
            {
                case ItemStatus.Added: return OrderItemStatus.ADDED;
                case ItemStatus.Served: return OrderItemStatus.SERVED;
                default: return OrderItemStatus.PRINTED;
            }
        }

        /// <summary>The restaurant's course number: 1 is the main course.</summary>
        public static int Course(OrderItemCourse course)
        {
            if (course == OrderItemCourse.Fourth)
                return 4;
            return course == OrderItemCourse.ORDER_COURSE_2 ? 2 : 1;
        }

        /// <summary>Version 5 calls a delivery's first state WaitingForCook.</summary>
        public static Api.V5.Data.Orders.DeliveryStatus DeliveryStatus(DeliveryState state)
        {
            if (state == DeliveryState.New)
                return Api.V5.Data.Orders.DeliveryStatus.WaitingForCook;
            return (Api.V5.Data.Orders.DeliveryStatus)Enum.Parse(typeof(Api.V5.Data.Orders.DeliveryStatus), state.ToString());
        }

        /// <summary>Version 5 calls a word's beginning Exact and a whole word Inexact.</summary>
        public static SearchKind SearchKind(Api.V5.Data.Search.SearchType type)
        {
            return type == Api.V5.Data.Search.SearchType.Exact ? Model.SearchKind.StartsWith : Model.SearchKind.Exact;
        }

        public static OrderServiceType ServiceType(ServiceKind kind)
        {
            switch (kind)
            {
                case ServiceKind.DeliveryByCourier: return OrderServiceType.DeliveryByCourier;
                case ServiceKind.DeliveryByClient: return OrderServiceType.DeliveryByClient;
                default: return OrderServiceType.Common;
            }
        }
    }

    internal partial class OrderEntity : Snapshot, IOrder
    {
        public OrderEntity(Restaurant restaurant, Order order) : base(order.Id)
        {
            SetDiscounts(restaurant, order);
            Status = Map.Status(order);
            ProcessedPaymentsSum = restaurant.ProcessedPaymentsSum(order.Id);
            Guests = order.Guests.Select(guest => new GuestEntity(guest)).ToList<IOrderGuestItem>();
            Items = order.ActiveItems.Select(item => ItemEntity.Create(restaurant, order, item)).ToList<IOrderRootItem>();
            FullSum = order.FullSum;
            Type = order.OrderTypeId == null ? null : new OrderTypeEntity(restaurant.OrderType(order.OrderTypeId.Value));
            Tables = order.TableIds.Select(id => new TableEntity(restaurant.Table(id))).ToList<ITable>();
            EstimatedGuestsCount = Restaurant.EstimatedGuestsCount(order);
        }

        public OrderStatus Status { get; }
        public IReadOnlyList<IOrderGuestItem> Guests { get; }
        public IReadOnlyList<IOrderRootItem> Items { get; }
        public decimal FullSum { get; }
        public IOrderType Type { get; }
        public decimal ProcessedPaymentsSum { get; }
    }

    internal sealed class GuestEntity : Snapshot, IOrderGuestItem
    {
        public GuestEntity(Guest guest) : base(guest.Id)
        {
            Name = guest.Name;
        }

        public string Name { get; }
    }

    internal abstract class ItemEntity : Snapshot, IOrderRootItem, IOrderCookingItem
    {
        protected ItemEntity(Order order, OrderItem item) : base(item.Id)
        {
            Status = Map.Status(order, item);
            PrintTime = item.PrintTime;
        }

        public OrderItemStatus Status { get; }
        public DateTime? PrintTime { get; }

        public static ItemEntity Create(Restaurant restaurant, Order order, OrderItem item)
        {
            switch (restaurant.Product(item.ProductId).Kind)
            {
                case ProductKind.Service: return new ServiceItemEntity(restaurant, order, item);
                case ProductKind.Compound: return new CompoundItemEntity(order, item);
                default: return new ProductItemEntity(restaurant, order, item);
            }
        }
    }

    internal partial class ProductItemEntity : ItemEntity, IOrderProductItem
    {
        public ProductItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(order, item)
        {
            SetSums(restaurant, order, item);
            Amount = item.Amount;
            Product = new ProductEntity(restaurant, restaurant.Product(item.ProductId));
            Guest = new GuestEntity(order.Guest(item.GuestId));
            Cost = item.Cost;
            TaxPercent = item.TaxPercent;
        }

        public decimal Amount { get; }
        public IProduct Product { get; }
        public IOrderGuestItem Guest { get; }
        public decimal Cost { get; }
        public decimal? TaxPercent { get; }
    }

    internal sealed class ServiceItemEntity : ProductItemEntity, IOrderServiceItem
    {
        public ServiceItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(restaurant, order, item)
        {
        }
    }

    internal sealed class CompoundItemEntity : ItemEntity, IOrderCompoundItem
    {
        public CompoundItemEntity(Order order, OrderItem item) : base(order, item)
        {
        }
    }

    internal sealed partial class ModifierItemEntity : Snapshot, IOrderModifierItem
    {
        public ModifierItemEntity(Restaurant restaurant, Order order, ModifierItem modifier) : base(modifier.Id)
        {
            SetSums(restaurant, order, modifier);
            TaxPercent = modifier.TaxPercent;
        }

        public decimal? TaxPercent { get; }
    }

    internal sealed class ComponentEntity : Snapshot, IOrderCompoundItemComponent
    {
        public ComponentEntity(Component component) : base(component.Id)
        {
            TaxPercent = component.TaxPercent;
        }

        public decimal? TaxPercent { get; }
    }

    internal sealed class ProductEntity : Snapshot, IProduct
    {
        public ProductEntity(Restaurant restaurant, Product product) : base(product.Id)
        {
            Name = product.Name;
            Price = product.Price;
            TaxPercent = product.TaxPercent;
            if (product.Kind == ProductKind.Compound)
                Template = new CompoundTemplateEntity(restaurant, product);
        }

        public string Name { get; }
        public decimal Price { get; }
        public decimal? TaxPercent { get; }
        public ICompoundItemTemplate Template { get; }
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

        public IReadOnlyList<IGroupModifier> GetCommonGroupModifiers()
        {
            return product.CommonModifierGroupIds
                .Select(id => new GroupModifierEntity(restaurant, restaurant.ProductGroups.First(group => group.Id == id)))
                .ToList<IGroupModifier>();
        }
    }

    internal sealed class GroupModifierEntity : Snapshot, IGroupModifier
    {
        public GroupModifierEntity(Restaurant restaurant, ProductGroup group) : base(group.Id)
        {
            ProductGroup = new ProductGroupEntity(group);
            Items = group.ProductIds.Select(id => new ChildModifierEntity(new ProductEntity(restaurant, restaurant.Product(id)))).ToList<IChildModifier>();
        }

        public IProductGroup ProductGroup { get; }
        public IReadOnlyList<IChildModifier> Items { get; }
    }

    internal sealed class ChildModifierEntity : Snapshot, IChildModifier
    {
        public ChildModifierEntity(ProductEntity product) : base(product.Id)
        {
            Product = product;
        }

        public IProduct Product { get; }
    }

    internal sealed class ProductGroupEntity : Snapshot, IProductGroup
    {
        public ProductGroupEntity(ProductGroup group) : base(group.Id)
        {
            Name = group.Name;
        }

        public string Name { get; }
    }

    internal sealed class ScaleEntity : Snapshot, IProductScale
    {
        public ScaleEntity(ProductScale scale) : base(scale.Id)
        {
        }
    }

    internal sealed class SizeEntity : Snapshot, IProductSize
    {
        public SizeEntity(ProductSize size) : base(size.Id)
        {
            Name = size.Name;
        }

        public string Name { get; }
    }

    internal sealed class OrderTypeEntity : Snapshot, IOrderType
    {
        public OrderTypeEntity(Model.OrderType type) : base(type.Id)
        {
            Name = type.Name;
            OrderServiceType = Map.ServiceType(type.ServiceKind);
        }

        public string Name { get; }
        public OrderServiceType OrderServiceType { get; }
    }

    internal sealed class SectionEntity : Snapshot, IRestaurantSection
    {
        public SectionEntity(Section section) : base(section.Id)
        {
            Name = section.Name;
            Tables = section.Tables.Select(table => new TableEntity(table)).ToList<ITable>();
        }

        public string Name { get; }
        public IReadOnlyList<ITable> Tables { get; }
    }

    internal sealed class TableEntity : Snapshot, ITable
    {
        public TableEntity(Table table) : base(table.Id)
        {
            Number = table.Number;
        }

        public int Number { get; }
    }
}
