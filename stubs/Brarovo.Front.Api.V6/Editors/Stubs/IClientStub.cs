// Stand-in for the Front's plugin API contract, versions 6 and 7: a client (a delivery customer) as an edit session accepts it.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface IClientStub
    {
    }
}
