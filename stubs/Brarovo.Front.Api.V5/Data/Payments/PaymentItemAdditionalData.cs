// Stand-in for the Front's plugin API contract, version 5: what a payment type needs besides the sum. Crosses by value.
using System;

namespace Brarovo.Front.Api.V5.Data.Payments
{
    [Serializable]
    public abstract class PaymentItemAdditionalData
    {
    }

    /// <summary>For a card payment type: the card's number.</summary>
    [Serializable]
    public class CardPaymentItemAdditionalData : PaymentItemAdditionalData
    {
        public string CardNumber { get; set; }
    }

    /// <summary>For a credit payment type: the user the order is paid on credit to.</summary>
    [Serializable]
    public class CreditPaymentItemAdditionalData : PaymentItemAdditionalData
    {
        public Guid CounteragentUserId { get; set; }
    }

    /// <summary>For a payment type without proceeds: why the order is written off (1 to 255 characters, not blank).</summary>
    [Serializable]
    public class WriteoffPaymentItemAdditionalData : PaymentItemAdditionalData
    {
        public string Reason { get; set; }
    }
}
