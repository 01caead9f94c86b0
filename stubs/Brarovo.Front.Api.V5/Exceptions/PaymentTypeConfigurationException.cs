// Stand-in for the Front's plugin API contract, version 5: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.V5.Exceptions
{
    /// <summary>The payment type's settings do not allow this payment (a counteragent it does not accept, an authorization or a reason it needs).</summary>
    [Serializable]
    public class PaymentTypeConfigurationException : Exception
    {
        public PaymentTypeConfigurationException(string message) : base(message) { }

        protected PaymentTypeConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
