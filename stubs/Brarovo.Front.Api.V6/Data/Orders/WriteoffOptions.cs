// Stand-in for the Front's plugin API contract, versions 6 and 7: how the products of removed printed items are written off.
using System;

namespace Brarovo.Front.Api.Data.Orders
{
    [Serializable]
    public sealed class WriteoffOptions
    {
        private WriteoffOptions(IRemovalType removalType, bool writeoffToCafe = false)
        {
            RemovalType = removalType;
            IsWriteoffToCafe = writeoffToCafe;
        }

        public IRemovalType RemovalType { get; }

        /// <summary>The products of the removed items are written off to the cafe's expenses.</summary>
        public bool IsWriteoffToCafe { get; }

        public static WriteoffOptions WriteoffToCafe(IRemovalType removalType)
        {
            return new WriteoffOptions(removalType, true);
        }

        /// <summary>Removes the items under the given removal type without writing their products off.</summary>
        public static WriteoffOptions WithoutWriteoff(IRemovalType removalType)
        {
            return new WriteoffOptions(removalType);
        }
    }
}
