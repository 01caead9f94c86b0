// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>The payment type's settings do not allow the payment as given (a counteragent that needs authorization or is of another kind, a missing or wrong reason).</summary>
    [Serializable]
    public class PaymentTypeConfigurationException : Exception
    {
        public PaymentTypeConfigurationException(string message) : base(message) { }

        protected PaymentTypeConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
