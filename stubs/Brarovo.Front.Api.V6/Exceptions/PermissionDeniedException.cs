// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>The user of the credentials lacks the permission the operation needs.</summary>
    [Serializable]
    public class PermissionDeniedException : Exception
    {
        public PermissionDeniedException(string message) : base(message) { }

#if V7
        /// <summary>Names the missing permissions by code and by local name, in the same order.</summary>
        public PermissionDeniedException(string message, IReadOnlyList<string> codes, IReadOnlyList<string> localNames) : base(message)
        {
            Codes = codes ?? Array.Empty<string>();
            LocalNames = localNames ?? Array.Empty<string>();
        }

        protected PermissionDeniedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Codes = (string[])info.GetValue(nameof(Codes), typeof(string[]));
            LocalNames = (string[])info.GetValue(nameof(LocalNames), typeof(string[]));
        }

        /// <summary>The codes of the missing permissions (such as F_OMO); empty when the refusal names none.</summary>
        public IReadOnlyList<string> Codes { get; } = Array.Empty<string>();

        /// <summary>The local names of the missing permissions, in the order of <see cref="Codes"/>.</summary>
        public IReadOnlyList<string> LocalNames { get; } = Array.Empty<string>();

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(Codes), new List<string>(Codes).ToArray());
            info.AddValue(nameof(LocalNames), new List<string>(LocalNames).ToArray());
        }
#else
        protected PermissionDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
#endif
    }
}
