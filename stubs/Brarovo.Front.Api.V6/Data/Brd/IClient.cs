// Stand-in for the Front's plugin API contract, versions 6 and 7: a client (customer) of the restaurant.
using System;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Brd
{
    public interface IClient : IClientStub
    {
        Guid Id { get; }
        string Name { get; }
    }
}
