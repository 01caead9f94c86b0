// Stand-in for the Front's plugin API contract, version 5: the modifiers a product item can take and those it has.
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Assortment;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public partial interface IOrderProductItem
    {
        IReadOnlyList<ISimpleModifier> AvailableSimpleModifiers { get; }

        IReadOnlyList<IGroupModifier> AvailableGroupModifiers { get; }

        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }
}
