// Stand-in for the Front's plugin API contract, versions 6 and 7: how the products of removed printed items are written off.
using System;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api.Data.Orders
{
    [Serializable]
    public sealed class WriteoffOptions
    {
        private WriteoffOptions(IRemovalType removalType, bool? writeoff = false, IUser user = null)
        {
            RemovalType = removalType;
            Writeoff = writeoff;
            User = user;
        }

        public IRemovalType RemovalType { get; }

        /// <summary>The products of the removed items are written off to the cafe's expenses.</summary>
        public bool IsWriteoffToCafe => Writeoff == true;

        /// <summary>False: the products are not written off; true: written off to the cafe; null: as the removal type says.</summary>
        public bool? Writeoff { get; }

        /// <summary>For <see cref="Auto(IRemovalType, IUser)"/>: the user a write-off is charged to, where the removal type charges one.</summary>
        public IUser User { get; }

        /// <summary>Writes the products off or not, as the removal type says.</summary>
#if V7
        public static WriteoffOptions Auto(IRemovalType removalType)
        {
            return new WriteoffOptions(removalType, null);
        }
#else
        public static WriteoffOptions Auto(IRemovalType removalType, IUser user)
        {
            return new WriteoffOptions(removalType, null, user);
        }
#endif

        /// <summary>Writes the products off to the cafe; the removal type must be one that writes off.</summary>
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
