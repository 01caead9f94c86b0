// Stand-in for the Front's plugin API contract, version 5: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.V5.Exceptions
{
    /// <summary>A change breaks a rule of the restaurant: a bad amount, an order or item in a status that forbids it, ...</summary>
    [Serializable]
    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string message) : base(message) { }

        protected ConstraintViolationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
