// Stand-in for the Front's plugin API contract, versions 6 and 7: a discount or increase type of the restaurant's settings.
using System;

namespace Brarovo.Front.Api.Data.Orders
{
    /// <summary>A discount (or increase) type; snapshots of one type are equal by Id.</summary>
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

        /// <summary>The type is given by a card number (a client's card).</summary>
        bool CanApplyByCardNumber { get; }
    }
}
