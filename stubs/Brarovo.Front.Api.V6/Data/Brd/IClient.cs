// Stand-in for the Front's plugin API contract, versions 6 and 7: a client (customer) of the restaurant.
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Brd
{
    /// <summary>A client as the Front returns it; an edit session accepts it wherever it takes a client.</summary>
    public interface IClient : IClientStub
    {
    }
}
