// Stand-in for the Front's plugin API contract, version 5: a discount (or increase) type.
using System;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    /// <summary>A discount (or increase) type; the Front hands out one object per type.</summary>
    public interface IDiscountType
    {
        Guid Id { get; }
        string Name { get; }

        /// <summary>Marked deleted in the settings: it cannot be added to an order.</summary>
        bool Deleted { get; }

        /// <summary>Switched off in the settings: it cannot be added to an order.</summary>
        bool IsActive { get; }

        /// <summary>A discount card may carry this type.</summary>
        bool CanApplyByDiscountCard { get; }

        /// <summary>A discount of this type may be added by a card number.</summary>
        bool CanApplyByCardNumber { get; }
    }
}
