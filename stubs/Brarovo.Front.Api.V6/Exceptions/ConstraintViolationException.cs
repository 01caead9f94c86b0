// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>A value or the state of an order breaks a rule of the operation (amount out of range, billed order, ...).</summary>
    [Serializable]
    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string message) : base(message) { }

        protected ConstraintViolationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
