// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>The user of the credentials lacks the permission the operation needs.</summary>
    [Serializable]
    public class PermissionDeniedException : Exception
    {
        public PermissionDeniedException(string message) : base(message) { }

        protected PermissionDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
