// Front stand-in: the edit session of API version 5. It records changes and hands out stubs; SubmitChanges
// applies the changes all or nothing and returns what was created.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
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

        private static Guid? OptionalId(object entity)
        {
            return entity == null ? (Guid?)null : ((Snapshot)entity).Id;
        }

        private Stub Add(Stub stub, Action<User> change)
        {
            Stubs.Add(stub);
            Changes.Add(change);
            return stub;
        }

        public INewOrderStub CreateOrder(ITable table)
        {
            return CreateOrder(new[] { table });
        }

        public INewOrderStub CreateOrder(IReadOnlyList<ITable> tables)
        {
            var id = Guid.NewGuid();
            return Add(new Stub(null, id), user => restaurant.CreateOrder(user, id, tables?.Select(OptionalId).ToList()));
        }

        public INewOrderGuestItemStub AddOrderGuest(string name, IOrderStub orderStub)
        {
            return AddOrderGuest(Guid.NewGuid(), name, orderStub);
        }

        public INewOrderGuestItemStub AddOrderGuest(Guid id, string name, IOrderStub orderStub)
        {
            return Add(new Stub(orderStub, id), user => restaurant.AddGuest(user, Id(orderStub, nameof(orderStub)), id, name));
        }

        public void SetOrderType(IOrderType orderType, IOrderStub order)
        {
            Changes.Add(user => restaurant.SetOrderType(user, Id(order, nameof(order)), OptionalId(orderType)));
        }

        public INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize)
        {
            return AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, productSize);
        }

        public INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize)
        {
            return AddOrderProductItem(id, amount, product, order, guest, productSize, OrderItemCourse.Starter, null);
        }

        public void ChangeOrderCookingItemAmount(decimal amount, IOrderCookingItemStub cookingItem, IOrderStub order)
        {
            Changes.Add(user => restaurant.ChangeItemAmount(user, Id(order, nameof(order)), Id(cookingItem, nameof(cookingItem)), amount));
        }

        public INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub productItem)
        {
            return AddModifier(Guid.NewGuid(), amount, product, productGroup, order, productItem);
        }

        public INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemStub compoundItem)
        {
            return AddModifier(Guid.NewGuid(), amount, product, productGroup, order, compoundItem);
        }

        private Stub AddModifier(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, object item)
        {
            return Add(new Stub(order, id, item), user => restaurant.AddModifier(user, Id(order, nameof(order)), Id(item, nameof(item)), id,
                Id(product, nameof(product)), OptionalId(productGroup), amount));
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
                return new OrderEntity(restaurant, restaurant.Order(stub.Id));
            var order = restaurant.Order(EditSession.Id(stub.Order, "order"));
            var guest = order.Guest(stub.Id);
            if (guest != null)
                return new GuestEntity(guest);
            var item = order.Item(stub.Id);
            if (item != null)
                return ItemEntity.Create(restaurant, order, item);
            var parent = order.Item(EditSession.Id(stub.Item, "item"));
            var modifier = parent.Modifiers.FirstOrDefault(m => m.Id == stub.Id);
            if (modifier != null)
                return new ModifierItemEntity(restaurant, order, modifier);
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
        public IOrderCompoundItem Get(INewOrderCompoundItemStub stub) => (IOrderCompoundItem)Get((object)stub);
        public IOrderCompoundItemComponent Get(INewOrderCompoundItemComponentStub stub) => (IOrderCompoundItemComponent)Get((object)stub);
    }
}
