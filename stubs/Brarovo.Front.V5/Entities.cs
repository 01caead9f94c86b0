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

        /// <summary>The restaurant's course number (see <see cref="OrderItem.Course"/>): 0 is the VIP course, 1 the main
        /// (first) course, then 2, 3, ...; -1 is no course.</summary>
        public static int Course(OrderItemCourse course)
        {
            foreach (var pair in Courses)
                if (pair.Key == course)
                    return pair.Value;
            return 1;
        }

        public static OrderItemCourse Course(int course)
        {
            foreach (var pair in Courses)
                if (pair.Value == course)
                    return pair.Key;
            return OrderItemCourse.Starter;
        }

        /// <summary>Each course name of version 5 with its number (its other names share the value of the first).</summary>
        private static readonly KeyValuePair<OrderItemCourse, int>[] Courses =
        {
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Starter, 1),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.ORDER_COURSE_2, 2),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Appetizer, 3),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Soup, 4),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Garnish, 5),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Drinks, 6),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.PreparedAhead, 0),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.InMeanTime, -1),
        };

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
        protected ItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(item.Id)
        {
            Status = Map.Status(order, item);
            Guest = new GuestEntity(order.Guest(item.GuestId));
            Size = item.SizeId == null ? null : new SizeEntity(restaurant.Size(item.SizeId.Value));
            PrintTime = item.PrintTime;
            Course = Map.Course(item.Course);
        }

        public OrderItemStatus Status { get; }
        public IOrderGuestItem Guest { get; }
        public IProductSize Size { get; }
        public DateTime? PrintTime { get; }
        public OrderItemCourse Course { get; }

        public static ItemEntity Create(Restaurant restaurant, Order order, OrderItem item)
        {
            switch (restaurant.Product(item.ProductId).Kind)
            {
                case ProductKind.Service: return new ServiceItemEntity(restaurant, order, item);
                case ProductKind.Compound: return new CompoundItemEntity(restaurant, order, item);
                default: return new ProductItemEntity(restaurant, order, item);
            }
        }
    }

    internal partial class ProductItemEntity : ItemEntity, IOrderProductItem
    {
        public ProductItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(restaurant, order, item)
        {
            SetSums(restaurant, order, item);
            SetModifiers(restaurant, order, item);
            Amount = item.Amount;
            Product = new ProductEntity(restaurant, restaurant.Product(item.ProductId));
            Cost = item.Cost;
            TaxPercent = item.TaxPercent;
        }

        public decimal Amount { get; }
        public IProduct Product { get; }
        public decimal Cost { get; }
        public decimal? TaxPercent { get; }
    }

    internal sealed class ServiceItemEntity : ProductItemEntity, IOrderServiceItem
    {
        public ServiceItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(restaurant, order, item)
        {
        }
    }

    internal sealed partial class ModifierItemEntity : Snapshot, IOrderModifierItem
    {
        public ModifierItemEntity(Restaurant restaurant, Order order, ModifierItem modifier) : base(modifier.Id)
        {
            SetSums(restaurant, order, modifier);
            SetAmounts(restaurant, order, modifier);
            TaxPercent = modifier.TaxPercent;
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

    internal sealed partial class GroupModifierEntity : Snapshot, IGroupModifier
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
        public ChildModifierEntity(ProductEntity product, ModifierRule rule = null) : base(product.Id)
        {
            Product = product;
            DefaultAmount = rule?.DefaultAmount ?? 0;
        }

        public IProduct Product { get; }
        public int DefaultAmount { get; }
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
            var size = scale.Sizes.FirstOrDefault(s => s.IsDefault);
            DefaultSize = size == null ? null : new SizeEntity(size);
        }

        public IProductSize DefaultSize { get; }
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
