// Stand-in for the Front's plugin API contract, version 5: a compound item of an order (a dish built from components).
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderCompoundItem : IOrderRootItem, IOrderCookingItem, IOrderCompoundItemStub
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }

        /// <summary>Null for an item of one component.</summary>
        IOrderCompoundItemComponent SecondaryComponent { get; }

        /// <summary>The modifiers of the whole item (not of one component).</summary>
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }
}
