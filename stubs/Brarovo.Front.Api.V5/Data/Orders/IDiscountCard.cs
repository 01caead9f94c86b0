// Stand-in for the Front's plugin API contract, version 5: a discount card.
using System;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    /// <summary>A discount card: it carries either a discount type or a price category, never both.</summary>
    public interface IDiscountCard
    {
        Guid Id { get; }
        string CardNumber { get; }
        string OwnerName { get; }

        /// <summary>Null when the card carries a price category.</summary>
        IDiscountType DiscountType { get; }

        /// <summary>Null when the card carries a discount type.</summary>
        IPriceCategory PriceCategory { get; }
    }
}
