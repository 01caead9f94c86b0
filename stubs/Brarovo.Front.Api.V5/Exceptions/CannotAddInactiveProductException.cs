// Stand-in for the Front's plugin API contract, version 5: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.V5.Exceptions
{
    [Serializable]
    public class CannotAddInactiveProductException : Exception
    {
        public CannotAddInactiveProductException(string message) : base(message) { }

        protected CannotAddInactiveProductException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
