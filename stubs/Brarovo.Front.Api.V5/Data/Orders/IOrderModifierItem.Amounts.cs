// Stand-in for the Front's plugin API contract, version 5: a modifier item's product, amount and cost.
using System;
using Brarovo.Front.Api.V5.Data.Assortment;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public partial interface IOrderModifierItem
    {
        Guid Id { get; }

        IProduct Product { get; }

        /// <summary>A group modifier's amount follows the item's amount (its own times the item's), as does a simple
        /// modifier's that depends on the item's amount; a simple one that does not keeps its own.</summary>
        decimal Amount { get; }

        /// <summary>Price times amount; a component's modifier is shared like the component (half of it for one of two).</summary>
        decimal Cost { get; }
    }
}
