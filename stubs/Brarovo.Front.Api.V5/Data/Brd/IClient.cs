// Stand-in for the Front's plugin API contract, version 5: a client of the restaurant (delivery clients).
using System;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Brd
{
    public interface IClient : IClientStub
    {
        Guid Id { get; }
        string Name { get; }
        string Surname { get; }
        string CardNumber { get; }
    }
}
