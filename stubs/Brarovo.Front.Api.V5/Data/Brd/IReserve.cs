// Stand-in for the Front's plugin API contract, version 5: a reserve or a banquet as the Front returns it.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Brd
{
    /// <summary>A snapshot of a reserve (or banquet) at the moment it was read; snapshots of one reserve are equal by Id.</summary>
    public interface IReserve : IReserveStub
    {
        Guid Id { get; }
        ReserveStatus Status { get; }

        /// <summary>A banquet of an order expects as many guests as the order.</summary>
        int GuestsCount { get; }

        IReadOnlyList<ITable> Tables { get; }
        IClient Client { get; }
        string Comment { get; }

        /// <summary>True for a new reserve.</summary>
        bool ShouldRemind { get; }
    }
}
