// Stand-in for the Front's plugin API contract, version 5: a removal type, and how the products of removed printed items are written off.
using System;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IRemovalType
    {
        Guid Id { get; }
    }

    [Serializable]
    public sealed class WriteoffOptions
    {
        private WriteoffOptions(IRemovalType removalType, bool writeoff)
        {
            RemovalType = removalType;
            Writeoff = writeoff;
        }

        public IRemovalType RemovalType { get; }

        /// <summary>The products of the removed items are written off to the cafe's expenses.</summary>
        public bool Writeoff { get; }

        public static WriteoffOptions WithoutWriteoff(IRemovalType removalType)
        {
            return new WriteoffOptions(removalType, false);
        }
    }
}
