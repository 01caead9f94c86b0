// Stand-in for the Front's plugin API contract, version 5: a client, the members that reserves and banquets read.
using System;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Brd
{
    /// <summary>A snapshot of a client at the moment it was read; snapshots of one client are equal by Id.</summary>
    public partial interface IClient : IClientStub
    {
        Guid Id { get; }
        string Name { get; }
        string Surname { get; }
        string Comment { get; }
    }
}
