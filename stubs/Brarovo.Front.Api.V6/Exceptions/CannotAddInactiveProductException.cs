// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>The product to add is deleted (inactive).</summary>
    [Serializable]
    public class CannotAddInactiveProductException : Exception
    {
        public CannotAddInactiveProductException(string message) : base(message) { }

        protected CannotAddInactiveProductException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
