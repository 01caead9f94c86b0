// Stand-in for the Front's plugin API contract, versions 6 and 7: a client that an edit session will create.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface INewClientStub : IClientStub
    {
    }
}
