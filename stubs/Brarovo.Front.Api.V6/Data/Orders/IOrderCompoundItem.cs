// Stand-in for the Front's plugin API contract, versions 6 and 7: a compound item of an order (a pizza of one or two halves).
using System.Collections.Generic;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderCompoundItem : IOrderCookingItem, IOrderCompoundItemStub
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }

        /// <summary>Null for a compound item of one component.</summary>
        IOrderCompoundItemComponent SecondaryComponent { get; }

        /// <summary>The modifiers of the whole item (common ones).</summary>
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }
}
