// Front stand-in: the edit session of API version 5: compound items, their components and their modifiers, and the
// checks that run once every change of a submit is applied.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        /// <summary>Run by SubmitChanges after all changes: what holds only for the whole submit.</summary>
        public List<Action> Checks { get; } = new List<Action>();

        public INewOrderCompoundItemStub AddOrderCompoundItem(IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize, OrderItemCourse course)
        {
            return AddOrderCompoundItem(Guid.NewGuid(), product, order, guest, productSize, course);
        }

        public INewOrderCompoundItemStub AddOrderCompoundItem(Guid id, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize, OrderItemCourse course)
        {
            Restaurant.CheckId(id, nameof(id));
            var stub = Add(new Stub(order, id), user => restaurant.AddCompoundItem(user, Id(order, nameof(order)), id, Id(product, nameof(product)),
                Id(guest, nameof(guest)), OptionalId(productSize), Map.Course(course)));
            Checks.Add(() => restaurant.CheckCompound(Id(order, nameof(order)), id));
            Checks.Add(() => restaurant.CheckRequiredModifiers(Id(order, nameof(order)), id));
            return stub;
        }

        public INewOrderCompoundItemComponentStub AddPrimaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem)
        {
            return AddComponent(Guid.NewGuid(), product, order, compoundItem, true);
        }

        public INewOrderCompoundItemComponentStub AddPrimaryComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem)
        {
            Restaurant.CheckId(id, nameof(id));
            return AddComponent(id, product, order, compoundItem, true);
        }

        public INewOrderCompoundItemComponentStub AddSecondaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem)
        {
            return AddComponent(Guid.NewGuid(), product, order, compoundItem, false);
        }

        public INewOrderCompoundItemComponentStub AddSecondaryComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem)
        {
            Restaurant.CheckId(id, nameof(id));
            return AddComponent(id, product, order, compoundItem, false);
        }

        private Stub AddComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem, bool isPrimary)
        {
            return Add(new Stub(order, id, compoundItem), user => restaurant.AddComponent(user, Id(order, nameof(order)),
                Id(compoundItem, nameof(compoundItem)), id, Id(product, nameof(product)), isPrimary));
        }

        public INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemStub compoundItem)
        {
            Restaurant.CheckId(id, nameof(id));
            return AddModifier(id, amount, product, productGroup, order, compoundItem);
        }

        public INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub component)
        {
            return AddComponentModifier(Guid.NewGuid(), amount, product, productGroup, order, component);
        }

        public INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub component)
        {
            Restaurant.CheckId(id, nameof(id));
            return AddComponentModifier(id, amount, product, productGroup, order, component);
        }

        /// <summary>A modifier of a component is kept by the compound item, marked with the component.</summary>
        private Stub AddComponentModifier(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub component)
        {
            var stub = new Stub(order, id, component)
            {
                Read = r =>
                {
                    var entityOrder = r.Order(Id(order, nameof(order)));
                    var item = r.Item(entityOrder, ItemOf(component));
                    return new ModifierItemEntity(r, entityOrder, item.Modifiers.First(m => m.Id == id));
                },
            };
            return Add(stub, user => restaurant.AddModifier(user, Id(order, nameof(order)), ItemOf(component), id,
                Id(product, nameof(product)), OptionalId(productGroup), amount, Id(component, nameof(component))));
        }

        /// <summary>The id of the compound item a component (a stub of this session or an entity) belongs to.</summary>
        public static Guid ItemOf(object component)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            if (component is ComponentEntity entity)
                return entity.ItemId;
            return Id(((Stub)component).Item, "compoundItem");
        }
    }
}
