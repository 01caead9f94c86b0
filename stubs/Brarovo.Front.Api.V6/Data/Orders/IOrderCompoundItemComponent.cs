// Stand-in for the Front's plugin API contract, versions 6 and 7: a component (primary or secondary half) of a compound item.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderCompoundItemComponent : IOrderCompoundItemComponentStub
    {
        Guid Id { get; }

        IProduct Product { get; }

        /// <summary>The price of the whole compound item of this size.</summary>
        decimal Price { get; }

        /// <summary>The component's share: price times the item's amount, divided among the components.</summary>
        decimal Cost { get; }

        /// <summary>The modifiers of this component (splittable ones).</summary>
        IReadOnlyList<IOrderModifierItem> Modifiers { get; }

        /// <summary>Null when the component is not taxed.</summary>
        decimal? TaxPercent { get; }
    }
}
