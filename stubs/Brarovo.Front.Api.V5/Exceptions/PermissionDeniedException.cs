// Stand-in for the Front's plugin API contract, version 5: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.V5.Exceptions
{
    [Serializable]
    public class PermissionDeniedException : Exception
    {
        public PermissionDeniedException(string message) : base(message) { }

        protected PermissionDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
