// Stand-in for the Front's plugin API contract, versions 6 and 7: a client created in an edit session.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface INewClientStub : IClientStub
    {
    }
}
