// Stand-in for the Front's plugin API contract, versions 6 and 7: a payment of an order, and the extra data a payment may carry.
using System;

namespace Brarovo.Front.Api.Data.Payments
{
    public interface IPaymentItem
    {
        Guid Id { get; }
        decimal Sum { get; }
        IPaymentType Type { get; }

        /// <summary>Paid before the order is closed (a prepayment), not yet processed.</summary>
        bool IsPreliminary { get; }

        /// <summary>Paid outside the Front (by an external processor) and only recorded.</summary>
        bool IsExternal { get; }

        bool IsProcessed { get; }
    }

    /// <summary>The extra data of a payment of a kind that needs it (card, credit, write-off).</summary>
    [Serializable]
    public abstract class PaymentItemAdditionalData
    {
    }
}
