// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>An entity is in use or in a state the operation cannot take (billed order, removed item, deleted order type).</summary>
    [Serializable]
    public class EntityUsingException : Exception
    {
        public EntityUsingException(string message) : base(message) { }

        protected EntityUsingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
