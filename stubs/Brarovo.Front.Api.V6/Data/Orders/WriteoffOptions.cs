// Stand-in for the Front's plugin API contract, versions 6 and 7: how the products of removed printed items are written off.
using System;

namespace Brarovo.Front.Api.Data.Orders
{
    [Serializable]
    public sealed class WriteoffOptions
    {
        private WriteoffOptions(IRemovalType removalType)
        {
            RemovalType = removalType;
        }

        public IRemovalType RemovalType { get; }

        /// <summary>Removes the items under the given removal type without writing their products off.</summary>
        public static WriteoffOptions WithoutWriteoff(IRemovalType removalType)
        {
            return new WriteoffOptions(removalType);
        }
    }
}
