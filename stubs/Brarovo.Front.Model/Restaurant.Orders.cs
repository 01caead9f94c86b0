// Front stand-in: orders, guests and product items, with the checks the Front makes on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public const int MaxGuestNameLength = 50;
        public const decimal MaxAmount = 1000m;
        public const decimal MaxPrice = 999999999999999m;

        public Dictionary<Guid, Product> Products { get; } = new Dictionary<Guid, Product>();
        public List<ProductGroup> ProductGroups { get; } = new List<ProductGroup>();
        public List<ProductScale> Scales { get; } = new List<ProductScale>();
        public List<Section> Sections { get; } = new List<Section>();
        public List<OrderType> OrderTypes { get; } = new List<OrderType>();
        public List<PriceCategory> PriceCategories { get; } = new List<PriceCategory>();
        public List<RemovalType> RemovalTypes { get; } = new List<RemovalType>();

        public Table Table(Guid tableId)
        {
            return Sections.SelectMany(section => section.Tables).FirstOrDefault(table => table.Id == tableId)
                ?? throw new Fault(FaultKind.EntityNotFound, "No such table.");
        }

        public Product Product(Guid productId)
        {
            return Products.TryGetValue(productId, out var product) ? product : throw new Fault(FaultKind.EntityNotFound, "No such product.");
        }

        public OrderType OrderType(Guid orderTypeId)
        {
            return OrderTypes.FirstOrDefault(type => type.Id == orderTypeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such order type.");
        }

        public Order Order(Guid orderId)
        {
            return State.Orders.TryGetValue(orderId, out var order) && order.Status != OrderStatus.Deleted
                ? order
                : throw new Fault(FaultKind.EntityNotFound, "No such order.");
        }

        public Order TryGetOrder(Guid orderId)
        {
            return State.Orders.TryGetValue(orderId, out var order) && order.Status != OrderStatus.Deleted ? order : null;
        }

        public IEnumerable<Order> OpenOrders => State.Orders.Values.Where(order => order.Status != OrderStatus.Deleted && order.Status != OrderStatus.Closed);

        public static void CheckId(Guid id, string name)
        {
            if (id == Guid.Empty)
                throw new ArgumentOutOfRangeException(name, "An empty id is not allowed.");
        }

        /// <summary>A positive amount below 1000 with at most three digits after the point.</summary>
        public static void CheckAmount(decimal amount)
        {
            Fault.Check(amount > 0 && amount < MaxAmount && decimal.Round(amount, 3) == amount, "Wrong amount: " + amount);
        }

        public Order CreateOrder(User user, Guid orderId, IList<Guid?> tableIds, Guid? orderTypeId = null)
        {
            CheckId(orderId, nameof(orderId));
            if (tableIds == null)
                throw new ArgumentNullException(nameof(tableIds));
            if (tableIds.Count == 0 || tableIds.Any(id => id == null))
                throw new ArgumentException("Every table of an order must be given.", nameof(tableIds));
            if (tableIds.Distinct().Count() != tableIds.Count)
                throw new ArgumentException("A table is listed twice.", nameof(tableIds));
            var tables = tableIds.Select(id => Table(id.Value)).ToList();
            Fault.Check(tables.Select(table => table.SectionId).Distinct().Count() == 1, "The tables of an order belong to one section.");
            if (OpenOrders.Any(other => other.TableIds.Intersect(tables.Select(table => table.Id)).Any()))
                user.Demand(Right.OrderOnOccupiedTable);
            DemandSection(user, tables[0].SectionId);
            Fault.Check(!State.Orders.ContainsKey(orderId), "An order with this id exists.");
            var order = new Order
            {
                Id = orderId,
                Number = ++State.LastOrderNumber,
                TableIds = tables.Select(table => table.Id).ToList(),
                WaiterId = user.Id,
                OpenTime = DateTime.Now,
            };
            State.Orders.Add(orderId, order);
            if (orderTypeId != null)
                SetOrderType(user, order.Id, orderTypeId);
            return order;
        }

        public Order EditableOrder(Guid orderId)
        {
            var order = Order(orderId);
            Fault.Check(order.Status == OrderStatus.New, "The order is not open for changes.");
            return order;
        }

        public void SetOrderType(User user, Guid orderId, Guid? orderTypeId)
        {
            if (orderTypeId == null)
                throw new ArgumentNullException(nameof(orderTypeId));
            var order = EditableOrder(orderId);
            var type = OrderType(orderTypeId.Value);
            if (type.IsDeleted)
                throw new Fault(FaultKind.EntityUsing, "The order type is deleted.");
            Fault.Check(type.ServiceKind == ServiceKind.Common, "A table order takes a common order type only.");
            order.OrderTypeId = type.Id;
            foreach (var item in order.ActiveItems)
            {
                item.TaxPercent = TaxPercent(order, Product(item.ProductId));
                item.Modifiers.ForEach(modifier => modifier.TaxPercent = TaxPercent(order, Product(modifier.ProductId)));
                item.Components.ForEach(component => component.TaxPercent = item.TaxPercent);
            }
        }

        public decimal? TaxPercent(Order order, Product product)
        {
            var overriding = order.OrderTypeId == null ? null : OrderType(order.OrderTypeId.Value).TaxPercentOverride;
            return product.TaxPercent != null && overriding != null ? overriding : product.TaxPercent;
        }

        public Guest AddGuest(User user, Guid orderId, Guid guestId, string name)
        {
            CheckId(guestId, nameof(guestId));
            CheckGuestName(name, true);
            var order = EditableOrder(orderId);
            Fault.Check(order.Guest(guestId) == null, "A guest with this id exists.");
            var guest = new Guest { Id = guestId, Name = name ?? DefaultGuestName(order) };
            order.Guests.Add(guest);
            return guest;
        }

        private static void CheckGuestName(string name, bool mayBeNull)
        {
            if (name == null && mayBeNull)
                return;
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (name.Trim().Length == 0 || name.Length > MaxGuestNameLength)
                throw new ArgumentOutOfRangeException(nameof(name), "A guest name is 1 to " + MaxGuestNameLength + " characters, not blank.");
        }

        public Guest Guest(Order order, Guid guestId)
        {
            return order.Guest(guestId) ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such guest.");
        }

        public void RenameGuest(User user, Guid orderId, Guid guestId, string name)
        {
            CheckId(guestId, nameof(guestId));
            CheckGuestName(name, false);
            Guest(EditableOrder(orderId), guestId).Name = name;
        }

        public void DeleteGuest(User user, Guid orderId, Guid guestId)
        {
            var order = EditableOrder(orderId);
            var guest = Guest(order, guestId);
            Fault.Check(order.Guests.Count > 1, "An order keeps at least one guest.");
            Fault.Check(order.ActiveItems.All(item => item.GuestId != guestId), "The guest has items.");
            order.Guests.Remove(guest);
        }

        public OrderItem AddProductItem(User user, Guid orderId, Guid itemId, Guid productId, decimal amount, Guid guestId, Guid? sizeId, int course)
        {
            CheckId(itemId, nameof(itemId));
            var product = OrderableProduct(productId);
            CheckAmount(amount);
            var order = EditableOrder(orderId);
            Guest(order, guestId);
            Fault.Check(order.Item(itemId) == null, "An item with this id exists.");
            var item = new OrderItem
            {
                Id = itemId,
                ProductId = product.Id,
                GuestId = guestId,
                Amount = amount,
                SizeId = sizeId,
                Course = course,
                TaxPercent = TaxPercent(order, product),
            };
            item.Price = Price(order, product, sizeId);
            order.Items.Add(item);
            if (product.IsAutoPrinted)
                Print(order, new[] { item });
            return item;
        }

        public OrderItem AddCompoundItem(User user, Guid orderId, Guid itemId, Guid productId, Guid guestId, Guid? sizeId, int course)
        {
            var product = Product(productId);
            Fault.Check(product.Kind == ProductKind.Compound, "The product is not a compound.");
            return AddProductItem(user, orderId, itemId, productId, 1, guestId, sizeId, course);
        }

        /// <summary>The price by size, else by the order's price category (or its section's when it has none).</summary>
        public decimal Price(Order order, Product product, Guid? sizeId)
        {
            var sizePrice = SizePrice(product, sizeId);
            if (sizePrice != null)
                return sizePrice.Value;
            var categoryId = order.PriceCategoryId ?? Section(order)?.DefaultPriceCategoryId;
            if (categoryId != null && product.CategoryPrices.TryGetValue(categoryId.Value, out var categoryPrice))
                return categoryPrice;
            return product.Price;
        }

        /// <summary>The section of the order's tables; null for an order without tables (a delivery).</summary>
        public Section Section(Order order)
        {
            return order.TableIds.Count == 0 ? null : Sections.First(section => section.Id == Table(order.TableIds[0]).SectionId);
        }

        public OrderItem Item(Order order, Guid itemId)
        {
            var item = order.Item(itemId);
            if (item == null || item.IsDeleted)
                throw new Fault(FaultKind.EntityNotFound, "The order has no such item.");
            return item;
        }

        public void ChangeItemAmount(User user, Guid orderId, Guid itemId, decimal amount)
        {
            CheckAmount(amount);
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(item.CookingStartTime == null || Product(item.ProductId).IsTimePayService, "The item's cooking has started.");
            item.Amount = amount;
        }

        public void DeleteItem(User user, Guid orderId, Guid itemId)
        {
            var order = EditableOrder(orderId);
            var item = Item(order, itemId);
            Fault.Check(!item.IsPrinted, "A printed item is deleted as a printed one.");
            order.Items.Remove(item);
        }

        public void DeleteOrder(User user, Guid orderId)
        {
            var order = Order(orderId);
            if (State.Deliveries.ContainsKey(orderId))
                throw new Fault(FaultKind.EntityUsing, "A delivery is cancelled, not deleted.");
            Fault.Check(order.Status == OrderStatus.New && order.ActiveItems.All(item => !item.IsPrinted), "Only an order without printed items can be deleted.");
            order.Status = OrderStatus.Deleted;
        }

        /// <summary>Sends the items to the kitchen: they become printed, and the VIP and main courses start cooking.</summary>
        public void Print(Order order, IEnumerable<OrderItem> items)
        {
            foreach (var item in items.Where(item => !item.IsDeleted && item.Status == ItemStatus.Added))
            {
                item.Status = ItemStatus.Printed;
                item.PrintTime = DateTime.Now;
                if (item.Course <= 1)
                    item.CookingStartTime = item.PrintTime;
            }
        }

        /// <summary>Starts cooking printed items of a later course.</summary>
        public void StartCooking(User user, Guid orderId, IEnumerable<Guid> itemIds)
        {
            var order = EditableOrder(orderId);
            foreach (var item in itemIds.Select(id => Item(order, id)).ToList())
            {
                Fault.Check(item.IsPrinted, "Only a printed item starts cooking.");
                item.CookingStartTime = item.CookingStartTime ?? DateTime.Now;
            }
        }

        public void ChangeCourse(User user, Guid orderId, Guid itemId, int course)
        {
            var item = Item(EditableOrder(orderId), itemId);
            Fault.Check(item.CookingStartTime == null, "The item's cooking has started.");
            item.Course = course;
        }

        /// <summary>Splits <paramref name="amount"/> off an item into a new item of the same guest.</summary>
        public OrderItem Split(User user, Guid orderId, Guid itemId, decimal amount, Guid newItemId)
        {
            CheckAmount(amount);
            var order = Order(orderId);
            if (order.Status != OrderStatus.New)
                throw new Fault(FaultKind.EntityUsing, "The order is billed.");
            var item = order.Item(itemId) ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such item.");
            if (item.IsDeleted)
                throw new Fault(FaultKind.EntityUsing, "The item is deleted.");
            if (amount >= item.Amount)
                throw new ArgumentOutOfRangeException(nameof(amount), "The split amount is less than the item's.");
            var part = Copy(item);
            part.Id = newItemId;
            part.Amount = amount;
            item.Amount -= amount;
            order.Items.Insert(order.Items.IndexOf(item) + 1, part);
            return part;
        }

        private static OrderItem Copy(OrderItem item)
        {
            var state = new State();
            var order = new Order();
            order.Items.Add(item);
            state.Orders.Add(Guid.Empty, order);
            return state.Copy().Orders[Guid.Empty].Items[0];
        }

        public const int MaxExternalDataKeyLength = 256;
        public const int MaxExternalDataValueLength = 32000;

        public void AddExternalData(User user, Guid orderId, string key, string value)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (key.Length == 0 || key.Length > MaxExternalDataKeyLength)
                throw new ArgumentOutOfRangeException(nameof(key));
            if (value != null && value.Length > MaxExternalDataValueLength)
                throw new ArgumentOutOfRangeException(nameof(value));
            Order(orderId).ExternalData[key] = value;
        }

        public void SetOpenPrice(User user, Guid orderId, Guid itemId, decimal price)
        {
            var order = EditableOrder(orderId);
            var item = order.Item(itemId) ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such item.");
            Fault.Check(!item.IsDeleted, "The item is deleted.");
            var product = Product(item.ProductId);
            Fault.Check(product.HasOpenPrice, "The product has no open price.");
            if (price < 0 && !product.IsForPurchase)
                throw new ArgumentOutOfRangeException(nameof(price), "An open price is not negative.");
            Fault.Check(Math.Abs(price) <= MaxPrice, "An open price has at most 15 digits before the point.");
            item.Price = price;
            item.HasOpenPriceSet = true;
        }

        public void ChangePriceCategory(User user, Guid orderId, Guid? categoryId)
        {
            var order = EditableOrder(orderId);
            if (categoryId == null)
            {
                if (order.PriceCategoryId == null)
                    throw new InvalidOperationException("The order has no price category to reset.");
                categoryId = Section(order)?.DefaultPriceCategoryId;
            }
            else
            {
                var category = PriceCategories.FirstOrDefault(c => c.Id == categoryId) ?? throw new Fault(FaultKind.EntityNotFound, "No such price category.");
                Fault.Check(category.CanBeSetManually, "This price category is not set by hand.");
                user.Demand(Right.ChangePriceCategory);
            }
            order.PriceCategoryId = categoryId;
            foreach (var item in order.ActiveItems.Where(item => !item.HasOpenPriceSet))
                item.Price = Price(order, Product(item.ProductId), item.SizeId);
        }

        public void PrintItems(User user, Guid orderId, IEnumerable<Guid> itemIds)
        {
            var order = EditableOrder(orderId);
            Print(order, PrintableItems(order, itemIds));
        }

        /// <summary>The bill cheque: every item printed, at least one item; the order goes to the Bill status.</summary>
        public void Bill(User user, Guid orderId)
        {
            var order = EditableOrder(orderId);
            Fault.Check(!IsDelivery(order), "A delivery order has no bill cheque here.");
            if (order.WaiterId != user.Id)
                user.Demand(Right.BillOtherWaitersOrder);
            Fault.Check(order.ActiveItems.Any(), "The order is empty.");
            Fault.Check(order.ActiveItems.All(item => item.IsPrinted), "The order has unprinted items.");
            order.Status = OrderStatus.Bill;
            order.BillTime = DateTime.Now;
        }
    }
}
