// Stand-in for the Front's plugin API contract, version 5: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.V5.Exceptions
{
    /// <summary>The entity is deleted and can no longer be used.</summary>
    [Serializable]
    public class EntityUsingException : Exception
    {
        public EntityUsingException(string message) : base(message) { }

        protected EntityUsingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
