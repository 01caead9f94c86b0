// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>Paying the order failed: the payments do not settle it, or the user, the sessions or the order do not allow it.</summary>
    [Serializable]
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message) { }

        protected PaymentActionFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
