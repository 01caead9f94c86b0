// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>An order lacks the order type the restaurant requires.</summary>
    [Serializable]
    public class OrderWithoutTypeException : Exception
    {
        public OrderWithoutTypeException(string message) : base(message) { }

        public OrderWithoutTypeException(Guid orderId) : base("Order " + orderId + " has no order type.") { }

        protected OrderWithoutTypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
