// Front stand-in: the edit session of API version 6 (or 7). It records changes and hands out stubs; SubmitChanges
// applies the changes all or nothing and returns what was created.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    /// <summary>What a stub stands for: a new entity of an order (or the order itself).</summary>
    internal sealed partial class Stub : Snapshot, INewOrderStub, INewOrderGuestItemStub, INewOrderProductItemStub, INewOrderCompoundItemStub,
        INewOrderModifierItemStub, INewOrderCompoundItemComponentStub
    {
        public Stub(object order, Guid id, object item = null) : base(id)
        {
            Order = order;
            Item = item;
        }

        /// <summary>The order (an entity or a stub); null for a new order, which is itself.</summary>
        public object Order { get; }

        /// <summary>For a modifier or a component: the item (an entity or a stub) it belongs to.</summary>
        public object Item { get; }
    }

    internal sealed partial class EditSession : RemoteObject, IEditSession
    {
        public List<Action<User>> Changes { get; } = new List<Action<User>>();
        public List<Stub> Stubs { get; } = new List<Stub>();

        private readonly Restaurant restaurant;

        public EditSession(Restaurant restaurant)
        {
            this.restaurant = restaurant;
        }

        /// <summary>The id of an entity or stub that a suite passed; null is refused when the changes are applied.</summary>
        public static Guid Id(object entityOrStub, string name)
        {
            if (entityOrStub == null)
                throw new ArgumentNullException(name);
            return ((Snapshot)entityOrStub).Id;
        }

        private Stub Add(Stub stub, Action<User> change)
        {
            Stubs.Add(stub);
            Changes.Add(change);
            return stub;
        }

        private void Add(Action<User> change)
        {
            Changes.Add(change);
        }

        public INewOrderStub CreateOrder(ITable table)
        {
            return CreateOrder(new[] { table }, null);
        }

        public INewOrderStub CreateOrder(IReadOnlyList<ITable> tables, IUser waiter)
        {
            var id = Guid.NewGuid();
            return Add(new Stub(null, id), user =>
                restaurant.CreateOrder(user, id, tables?.Select(table => table == null ? (Guid?)null : Id(table, nameof(tables))).ToList()));
        }

        public INewOrderGuestItemStub AddOrderGuest(string name, IOrderStub order)
        {
            return AddOrderGuest(Guid.NewGuid(), name, order);
        }

        public INewOrderGuestItemStub AddOrderGuest(Guid id, string name, IOrderStub order)
        {
            return Add(new Stub(order, id), user => restaurant.AddGuest(user, Id(order, nameof(order)), id, name));
        }

        public INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size, OrderItemCourse course, string comment)
        {
            return AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, size, course, comment);
        }

        public INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size, OrderItemCourse course, string comment)
        {
            var stub = Add(new Stub(order, id), user =>
            {
                var item = restaurant.AddProductItem(user, Id(order, nameof(order)), id, Id(product, nameof(product)), amount,
                    Id(guest, nameof(guest)), size == null ? (Guid?)null : Id(size, nameof(size)), Map.Course(course));
                item.Comment = comment;
            });
            RequireModifiers(order, id);
            return stub;
        }

        public INewOrderCompoundItemStub AddOrderCompoundItem(IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size, OrderItemCourse course)
        {
            return AddOrderCompoundItem(Guid.NewGuid(), product, order, guest, size, course);
        }

        public INewOrderCompoundItemComponentStub AddPrimaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem)
        {
            return AddComponent(product, order, orderCompoundItem, true);
        }

        public INewOrderCompoundItemComponentStub AddSecondaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem)
        {
            return AddComponent(product, order, orderCompoundItem, false);
        }

        private Stub AddComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem, bool isPrimary)
        {
            return AddComponent(Guid.NewGuid(), product, order, orderCompoundItem, isPrimary);
        }

        private Stub AddComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem, bool isPrimary)
        {
            return Add(new Stub(order, id, orderCompoundItem), user => restaurant.AddComponent(user, Id(order, nameof(order)),
                Id(orderCompoundItem, nameof(orderCompoundItem)), id, Id(product, nameof(product)), isPrimary));
        }

        public INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub orderProductItem)
        {
            return AddModifier(amount, product, productGroup, order, orderProductItem);
        }

        public INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemStub orderCompoundItem)
        {
            return AddModifier(amount, product, productGroup, order, orderCompoundItem);
        }

        private Stub AddModifier(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, object item)
        {
            return AddModifier(Guid.NewGuid(), amount, product, productGroup, order, item);
        }

        private Stub AddModifier(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, object item)
        {
            return Add(new Stub(order, id, item), user => restaurant.AddModifier(user, Id(order, nameof(order)), Id(item, nameof(item)), id,
                Id(product, nameof(product)), productGroup == null ? (Guid?)null : Id(productGroup, nameof(productGroup)), amount));
        }

        public void ChangeOrderCookingItemAmount(decimal amount, IOrderCookingItemStub orderCookingItem, IOrderStub order)
        {
            Add(user => restaurant.ChangeItemAmount(user, Id(order, nameof(order)), Id(orderCookingItem, nameof(orderCookingItem)), amount));
        }

        public void SetOrderType(IOrderType orderType, IOrderStub order)
        {
            Add(user => restaurant.SetOrderType(user, Id(order, nameof(order)), orderType == null ? (Guid?)null : Id(orderType, nameof(orderType))));
        }

#if V7
        public void DeletePrintedOrderItems(string comment, WriteoffOptions writeoffOptions, IOrderStub order, IReadOnlyList<IOrderRootItem> orderItems)
        {
            if (orderItems == null)
                throw new ArgumentNullException(nameof(orderItems));
            foreach (var orderItem in orderItems)
                DeletePrintedOrderItem(comment, writeoffOptions, order, orderItem);
        }

        private void DeletePrintedOrderItem(string comment, WriteoffOptions writeoffOptions, IOrderStub order, IOrderRootItem orderItem)
#else
        public void DeletePrintedOrderItem(string comment, WriteoffOptions writeoffOptions, IOrderStub order, IOrderRootItem orderItem)
#endif
        {
            Add(user =>
            {
                if (writeoffOptions == null)
                    throw new ArgumentNullException(nameof(writeoffOptions));
                restaurant.RemovePrintedItem(user, Id(order, nameof(order)), Id(orderItem, nameof(orderItem)), comment,
                    Id(writeoffOptions.RemovalType, nameof(writeoffOptions)), writeoffOptions.Writeoff);
            });
        }
    }

    /// <summary>What a submit created, as it was right after the submit.</summary>
    internal sealed partial class SubmittedEntities : RemoteObject, ISubmittedEntities
    {
        private readonly Dictionary<Stub, Snapshot> created = new Dictionary<Stub, Snapshot>();

        public SubmittedEntities(Restaurant restaurant, IEnumerable<Stub> stubs)
        {
            foreach (var stub in stubs)
                created[stub] = Create(restaurant, stub);
        }

        private static Snapshot Create(Restaurant restaurant, Stub stub)
        {
            if (stub.Read != null)
                return stub.Read(restaurant);
            if (stub.Order == null)
                return CreateNew(restaurant, stub);
            var order = restaurant.Order(EditSession.Id(stub.Order, "order"));
            var guest = order.Guest(stub.Id);
            if (guest != null)
                return new GuestEntity(guest);
            var item = order.Item(stub.Id);
            if (item != null)
                return ItemEntity.Create(restaurant, order, item);
            var parent = order.Item(EditSession.Id(stub.Item, "item")) ?? order.Item(EditSession.ItemOf(stub.Item));
            var modifier = parent.Modifiers.FirstOrDefault(m => m.Id == stub.Id);
            if (modifier != null)
                return new ModifierItemEntity(restaurant, parent, modifier);
            return new ComponentEntity(restaurant, order, parent, parent.Components.First(c => c.Id == stub.Id));
        }

        private Snapshot Get(object stub)
        {
            if (stub == null)
                throw new ArgumentNullException(nameof(stub));
            return created.TryGetValue((Stub)stub, out var entity) ? entity : throw new ArgumentException("The stub is not of this submit.", nameof(stub));
        }

        public IOrder Get(INewOrderStub stub) => (IOrder)Get((object)stub);
        public IOrderGuestItem Get(INewOrderGuestItemStub stub) => (IOrderGuestItem)Get((object)stub);
        public IOrderProductItem Get(INewOrderProductItemStub stub) => (IOrderProductItem)Get((object)stub);
        public IOrderModifierItem Get(INewOrderModifierItemStub stub) => (IOrderModifierItem)Get((object)stub);
        public IOrderCompoundItemComponent Get(INewOrderCompoundItemComponentStub stub) => (IOrderCompoundItemComponent)Get((object)stub);
        public IOrderCompoundItem Get(INewOrderCompoundItemStub stub) => (IOrderCompoundItem)Get((object)stub);
    }
}
