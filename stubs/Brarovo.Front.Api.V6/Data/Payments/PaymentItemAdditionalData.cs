// Stand-in for the Front's plugin API contract, versions 6 and 7: what a payment of some payment types carries besides its sum.
using System;

namespace Brarovo.Front.Api.Data.Payments
{
    /// <summary>The base of the data that comes with a payment; crosses to the Front by value.</summary>
    [Serializable]
    public abstract class PaymentItemAdditionalData
    {
    }
}
