// Stand-in for the Front's plugin API contract, versions 6 and 7: the data that payments of card, credit and write-off
// payment types carry.
using System;

namespace Brarovo.Front.Api.Data.Payments
{
    /// <summary>A card payment: the card number as entered (it may be masked with '*' and '?').</summary>
    [Serializable]
    public class CardPaymentItemAdditionalData : PaymentItemAdditionalData
    {
        public string CardNumber { get; set; }
    }

    /// <summary>A payment on credit: the user (employee, supplier) who owes the sum.</summary>
    [Serializable]
    public class CreditPaymentItemAdditionalData : PaymentItemAdditionalData
    {
        public Guid CounteragentUserId { get; set; }
    }

    /// <summary>A payment that writes the sum off: the reason, which some payment types require.</summary>
    [Serializable]
    public class WriteoffPaymentItemAdditionalData : PaymentItemAdditionalData
    {
        public string Reason { get; set; }
    }
}
