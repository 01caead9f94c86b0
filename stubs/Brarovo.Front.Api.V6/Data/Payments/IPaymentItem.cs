// Stand-in for the Front's plugin API contract, versions 6 and 7: a payment of an order.
using System;

namespace Brarovo.Front.Api.Data.Payments
{
    /// <summary>A payment item as it was when read; snapshots of one item are equal by Id.</summary>
    public interface IPaymentItem
    {
        Guid Id { get; }
        decimal Sum { get; }
        IPaymentType Type { get; }

        /// <summary>Whether the (external) payment item has been processed as a prepayment.</summary>
        bool IsPrepay { get; }

        /// <summary>Paid before the order is closed (a prepayment), not yet processed.</summary>
        bool IsPreliminary { get; }

        /// <summary>Paid outside the Front (by an external processor) and only recorded.</summary>
        bool IsExternal { get; }

        bool IsProcessed { get; }
    }
}
