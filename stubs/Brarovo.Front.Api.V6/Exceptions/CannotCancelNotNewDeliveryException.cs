// Stand-in for the Front's plugin API contract, versions 6 and 7: exceptions.
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>Only a delivery in its first status can be cancelled.</summary>
    [Serializable]
    public class CannotCancelNotNewDeliveryException : Exception
    {
        public CannotCancelNotNewDeliveryException(string message) : base(message) { }

        protected CannotCancelNotNewDeliveryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
