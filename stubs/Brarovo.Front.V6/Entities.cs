// Front stand-in: the snapshots of restaurant entities that API version 6 (or 7) hands to a suite.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;
using Model = Brarovo.Front.Model;
using OrderStatus = Brarovo.Front.Api.Data.Orders.OrderStatus;

namespace Brarovo.Front.Service
{
    /// <summary>How this version names the restaurant's states.</summary>
    internal static partial class Map
    {
        public static OrderStatus Status(Order order)
        {
            switch (order.Status)
            {
                case Model.OrderStatus.Bill: return OrderStatus.Bill;
                case Model.OrderStatus.Closed: return OrderStatus.Closed;
                default: return OrderStatus.New;
            }
        }

        /// <summary>A printed item of a billed order has the status that version 6 calls Printed, version 7 Removed.</summary>
        public static OrderItemStatus Status(Order order, OrderItem item)
        {
            if (item.IsPrinted && order.Status != Model.OrderStatus.New)
#if V7
                return OrderItemStatus.Removed;
#else
                return OrderItemStatus.Printed;
#endif
            if (item.Status == ItemStatus.Served)
                return OrderItemStatus.Served;
            return item.IsPrinted ? OrderItemStatus.CookingStarted : OrderItemStatus.Added;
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
            return Courses[0].Key;
        }

        /// <summary>Each course name of this version with its number; where two names share a number, the first is
        /// the one read back.</summary>
        private static readonly KeyValuePair<OrderItemCourse, int>[] Courses =
        {
#if V7
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.First, 1),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Invalid, 1),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Vip, 0),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Second, 2),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Course2, 2),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Third, 3),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Fourth, 4),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.None, 1),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Last, 4),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Unspecified, 1),
#else
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.MainCourse, 1),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Begin, 0),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.SecondCourse, 2),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Salad, 3),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Middle, 4),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Dessert, 5),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Undefined, -1),
            new KeyValuePair<OrderItemCourse, int>(OrderItemCourse.Fourth, 4),
#endif
        };

        public static OrderServiceTypes ServiceType(ServiceKind kind)
        {
            switch (kind)
            {
#if V7
                case ServiceKind.DeliveryByCourier: return OrderServiceTypes.PersonalDelivery;
                case ServiceKind.DeliveryByClient: return OrderServiceTypes.Bring;
                case ServiceKind.CentralizedDelivery: return OrderServiceTypes.DeliveryByClient;
                case ServiceKind.Delivery: return OrderServiceTypes.DeliveryService;
                case ServiceKind.DiningRoom: return OrderServiceTypes.DiningRoom;
                default: return OrderServiceTypes.Common;
#else
                case ServiceKind.DeliveryByCourier: return OrderServiceTypes.DeliveryByCourier;
                case ServiceKind.DeliveryByClient: return OrderServiceTypes.DeliveryByClient;
                case ServiceKind.CentralizedDelivery: return OrderServiceTypes.CentralizedDelivery;
                case ServiceKind.Delivery: return OrderServiceTypes.Delivery;
                default: return OrderServiceTypes.CommonOrder;
#endif
            }
        }
    }

    internal partial class OrderEntity : Snapshot, IOrder
    {
        public OrderEntity(Restaurant restaurant, Order order) : base(order.Id)
        {
            Status = Map.Status(order);
            Guests = order.Guests.Select(guest => new GuestEntity(guest)).ToList<IOrderGuestItem>();
            Items = order.ActiveItems.Select(item => ItemEntity.Create(restaurant, order, item)).ToList<IOrderRootItem>();
            Waiter = new UserEntity(restaurant.User(order.WaiterId));
            FullSum = order.FullSum;
            ResultSum = restaurant.ResultSums(order).Order;
            Discounts = restaurant.Discounts(order).Select(discount => new DiscountItemEntity(restaurant, discount)).ToList<IDiscountItem>();
            var category = restaurant.PriceCategories.FirstOrDefault(c => c.Id == order.PriceCategoryId);
            PriceCategory = category == null ? null : new PriceCategoryEntity(category);
            OrderType = order.OrderTypeId == null ? null : new OrderTypeEntity(restaurant.OrderType(order.OrderTypeId.Value));
            Tables = order.TableIds.Select(id => new TableEntity(restaurant.Table(id))).ToList<ITable>();
            EstimatedGuestsCount = Restaurant.EstimatedGuestsCount(order);
            Payments = restaurant.Payments(order.Id).Select(payment => new PaymentItemEntity(restaurant, payment)).ToList<IPaymentItem>();
            ProcessedPaymentsSum = restaurant.ProcessedPaymentsSum(order.Id);
        }

        public OrderStatus Status { get; }
        public IReadOnlyList<IOrderGuestItem> Guests { get; }
        public IReadOnlyList<IOrderRootItem> Items { get; }
        public IUser Waiter { get; }
        public decimal FullSum { get; }
        public decimal ResultSum { get; protected set; }
        public IPriceCategory PriceCategory { get; }
        public IOrderType OrderType { get; }
        public IReadOnlyList<IDiscountItem> Discounts { get; }
        public IReadOnlyList<IPaymentItem> Payments { get; }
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

    internal abstract class ItemEntity : Snapshot, IOrderCookingItem
    {
        protected ItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(item.Id)
        {
            Guest = new GuestEntity(order.Guest(item.GuestId));
            Size = item.SizeId == null ? null : new SizeEntity(restaurant.Size(item.SizeId.Value));
            Status = Map.Status(order, item);
            PrintTime = item.PrintTime;
            Amount = item.Amount;
            TaxPercent = item.TaxPercent;
            Course = Map.Course(item.Course);
        }

        public IOrderGuestItem Guest { get; }
        public IProductSize Size { get; }
        public DateTime? PrintTime { get; }
        public OrderItemCourse Course { get; }
        public OrderItemStatus Status { get; }
        public decimal Amount { get; }
        public decimal? TaxPercent { get; }

        public static ItemEntity Create(Restaurant restaurant, Order order, OrderItem item)
        {
            var product = restaurant.Product(item.ProductId);
            if (product.Kind == ProductKind.Service)
                return new ServiceItemEntity(restaurant, order, item);
            if (product.Kind == ProductKind.Compound)
                return new CompoundItemEntity(restaurant, order, item);
            return new ProductItemEntity(restaurant, order, item);
        }
    }

    internal partial class ProductItemEntity : ItemEntity, IOrderProductItem
    {
        public ProductItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(restaurant, order, item)
        {
            Product = new ProductEntity(restaurant, restaurant.Product(item.ProductId));
            Cost = item.Cost;
            ResultSum = restaurant.ResultSums(order).Of(item.Id);
            SetModifiers(restaurant, order, item);
        }

        public IProduct Product { get; }
        public decimal Cost { get; }
        public decimal ResultSum { get; }
    }

    internal sealed class ServiceItemEntity : ProductItemEntity, IOrderServiceItem
    {
        public ServiceItemEntity(Restaurant restaurant, Order order, OrderItem item) : base(restaurant, order, item)
        {
        }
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
            MinimumAmount = rule?.MinAmount ?? 0;
            MaximumAmount = rule?.MaxAmount ?? (int)Restaurant.MaxAmount - 1;
        }

        public IProduct Product { get; }
        public int DefaultAmount { get; }
        public int MinimumAmount { get; }
        public int MaximumAmount { get; }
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

    internal sealed class PriceCategoryEntity : Snapshot, IPriceCategory
    {
        public PriceCategoryEntity(PriceCategory category) : base(category.Id)
        {
            Name = category.Name;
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
        public OrderServiceTypes OrderServiceType { get; }
    }

    internal sealed class RemovalTypeEntity : Snapshot, IRemovalType
    {
        public RemovalTypeEntity(RemovalType type) : base(type.Id)
        {
        }
    }

    internal sealed class SectionEntity : Snapshot, IRestaurantSection
    {
        public SectionEntity(Restaurant restaurant, Section section) : base(section.Id)
        {
            Name = section.Name;
            Tables = section.Tables.Select(table => new TableEntity(table)).ToList<ITable>();
#if V7
            var category = restaurant.PriceCategories.Find(c => c.Id == section.DefaultPriceCategoryId);
            DefaultPriceCategory = category == null ? null : new PriceCategoryEntity(category);
#endif
        }

        public string Name { get; }
        public IReadOnlyList<ITable> Tables { get; }
#if V7
        public IPriceCategory DefaultPriceCategory { get; }
#endif
    }

    internal sealed class TableEntity : Snapshot, ITable
    {
        public TableEntity(Table table) : base(table.Id)
        {
            Number = table.Number;
        }

        public int Number { get; }
    }

    internal sealed class UserEntity : Snapshot, IUser
    {
        public UserEntity(User user) : base(user.Id)
        {
            Name = user.Name;
        }

        public string Name { get; }
    }

    internal sealed class RestaurantEntity : Snapshot, IRestaurant
    {
        public RestaurantEntity() : base(Guid.Empty)
        {
        }

#if V7
        public OrderTypeFillRequirements OrderTypeFillRequirements => OrderTypeFillRequirements.NotRequired;
#else
        public OrderTypeFillRequirements OrderTypeFillRequirements => OrderTypeFillRequirements.None;
#endif
    }
}
#if V7

namespace Brarovo.Front.Service
{
    internal sealed class TerminalsGroupEntity : Brarovo.Front.Model.Snapshot, Brarovo.Front.Api.Data.Organization.ITerminalsGroup
    {
        public TerminalsGroupEntity() : base(System.Guid.Empty)
        {
        }
    }
}
#endif
