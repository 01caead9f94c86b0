// Stand-in for the Front's plugin API contract, version 5: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.V5.Exceptions
{
    /// <summary>The entity is not where the call says it is (e.g. a guest of another order).</summary>
    [Serializable]
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message) { }

        protected EntityNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
