// Front stand-in: the edit session of API version 6 (or 7): compound items, their components and their modifiers.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewOrderCompoundItemStub AddOrderCompoundItem(Guid id, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size, OrderItemCourse course)
        {
            Restaurant.CheckId(id, nameof(id));
            var stub = Add(new Stub(order, id), user => restaurant.AddCompoundItem(user, Id(order, nameof(order)), id, Id(product, nameof(product)),
                Id(guest, nameof(guest)), size == null ? (Guid?)null : Id(size, nameof(size)), Map.Course(course)));
            Checks.Add(() => restaurant.CheckCompound(Id(order, nameof(order)), id));
            RequireModifiers(order, id);
            return stub;
        }

        public INewOrderCompoundItemComponentStub AddPrimaryComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem)
        {
            Restaurant.CheckId(id, nameof(id));
            return AddComponent(id, product, order, orderCompoundItem, true);
        }

        public INewOrderCompoundItemComponentStub AddSecondaryComponent(Guid id, IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem)
        {
            Restaurant.CheckId(id, nameof(id));
            return AddComponent(id, product, order, orderCompoundItem, false);
        }

        public INewOrderModifierItemStub AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub orderCompoundItemComponent)
        {
            return AddComponentModifier(Guid.NewGuid(), amount, product, productGroup, order, orderCompoundItemComponent);
        }

        public INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemStub orderCompoundItem)
        {
            Restaurant.CheckId(id, nameof(id));
            return AddModifier(id, amount, product, productGroup, order, orderCompoundItem);
        }

        public INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub orderCompoundItemComponent)
        {
            Restaurant.CheckId(id, nameof(id));
            return AddComponentModifier(id, amount, product, productGroup, order, orderCompoundItemComponent);
        }

        private Stub AddComponentModifier(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderCompoundItemComponentStub component)
        {
            return Add(new Stub(order, id, component), user => restaurant.AddModifier(user, Id(order, nameof(order)), ItemOf(component), id,
                Id(product, nameof(product)), productGroup == null ? (Guid?)null : Id(productGroup, nameof(productGroup)), amount, Id(component, nameof(component))));
        }

        /// <summary>The id of the compound item a component (a stub of this session or an entity) belongs to.</summary>
        public static Guid ItemOf(object component)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            if (component is ComponentEntity entity)
                return entity.ItemId;
            return Id(((Stub)component).Item, "orderCompoundItem");
        }
    }
}
