// Stand-in for the Front's plugin API contract, version 5: simple modifiers (no product group) of compound items and their components.
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    /// <summary>In the Editors namespace, not Extensions: a suite file that imports only Editors calls them.</summary>
    public static class EditSessionModifierExtensions
    {
        public static INewOrderModifierItemStub AddOrderModifierItem(this IEditSession editSession, int amount, IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem)
        {
            return editSession.AddOrderModifierItem(amount, product, null, order, compoundItem);
        }

        public static INewOrderModifierItemStub AddOrderModifierItem(this IEditSession editSession, int amount, IProduct product, IOrderStub order, IOrderCompoundItemComponentStub compoundItem)
        {
            return editSession.AddOrderModifierItem(amount, product, null, order, compoundItem);
        }

        public static INewOrderModifierItemStub AddOrderModifierItem(this IEditSession editSession, Guid id, int amount, IProduct product, IOrderStub order, IOrderCompoundItemStub parent)
        {
            return editSession.AddOrderModifierItem(id, amount, product, null, order, parent);
        }

        public static INewOrderModifierItemStub AddOrderModifierItem(this IEditSession editSession, Guid id, int amount, IProduct product, IOrderStub order, IOrderCompoundItemComponentStub parent)
        {
            return editSession.AddOrderModifierItem(id, amount, product, null, order, parent);
        }
    }
}
