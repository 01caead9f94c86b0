// Stand-in for the Front's plugin API contract, versions 6 and 7: a client as an edit session accepts it, existing or new in the session.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface IClientStub
    {
    }
}
