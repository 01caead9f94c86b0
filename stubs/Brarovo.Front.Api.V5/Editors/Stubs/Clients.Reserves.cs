// Stand-in for the Front's plugin API contract, version 5: a client as an edit session accepts it, existing or new
// in the session.
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IClientStub
    {
    }

    /// <summary>A client created in an edit session.</summary>
    public interface INewClientStub : IClientStub
    {
    }
}
