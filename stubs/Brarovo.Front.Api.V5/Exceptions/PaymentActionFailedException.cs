// Stand-in for the Front's plugin API contract, version 5: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.V5.Exceptions
{
    /// <summary>Paying the order failed: payments that do not match the order's sum, are not processed, or a user without the right.</summary>
    [Serializable]
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message) { }

        protected PaymentActionFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
