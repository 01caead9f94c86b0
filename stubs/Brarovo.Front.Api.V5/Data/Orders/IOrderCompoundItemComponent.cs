// Stand-in for the Front's plugin API contract, version 5: a component of a compound item.
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Assortment;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderCompoundItemComponent
    {
        decimal? TaxPercent { get; }

        IProduct Product { get; }

        /// <summary>The whole product's price at the item's size.</summary>
        decimal Price { get; }

        /// <summary>The component's share of the price times the item's amount: all of it for a lone component, half
        /// for one of two.</summary>
        decimal Cost { get; }

        IReadOnlyList<IOrderModifierItem> Modifiers { get; }
    }
}
