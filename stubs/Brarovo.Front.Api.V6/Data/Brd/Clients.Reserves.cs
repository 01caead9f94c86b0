// Stand-in for the Front's plugin API contract, versions 6 and 7: a client as the Front returns it, with the members
// that reserves and banquets read (the clients fixtures add the rest).
using System;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Brd
{
    /// <summary>A snapshot of a client at the moment it was read; snapshots of one client are equal by Id.</summary>
    public interface IClient : IClientStub
    {
        Guid Id { get; }
        string Name { get; }
        string Surname { get; }
        string Comment { get; }
    }
}
