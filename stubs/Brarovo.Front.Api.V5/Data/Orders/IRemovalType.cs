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
        private WriteoffOptions(IRemovalType removalType, bool? writeoff)
        {
            RemovalType = removalType;
            Writeoff = writeoff;
        }

        public IRemovalType RemovalType { get; }

        /// <summary>False: the products of the removed items are not written off; true: written off to the cafe's
        /// expenses; null: as the removal type says.</summary>
        public bool? Writeoff { get; }

        /// <summary>Writes the products off or not, as the removal type says.</summary>
        public static WriteoffOptions Auto(IRemovalType removalType)
        {
            return new WriteoffOptions(removalType, null);
        }

        /// <summary>Writes the products off to the cafe; the removal type must be one that writes off.</summary>
        public static WriteoffOptions WriteoffToCafe(IRemovalType removalType)
        {
            return new WriteoffOptions(removalType, true);
        }

        public static WriteoffOptions WithoutWriteoff(IRemovalType removalType)
        {
            return new WriteoffOptions(removalType, false);
        }
    }
}
