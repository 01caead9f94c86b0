// Stand-in for the Front's plugin API contract, versions 6 and 7: what a payment item carries besides its sum, per kind of payment.
using System;

namespace Brarovo.Front.Api.Data.Payments
{
    [Serializable]
    public abstract class PaymentItemAdditionalData
    {
    }
}
