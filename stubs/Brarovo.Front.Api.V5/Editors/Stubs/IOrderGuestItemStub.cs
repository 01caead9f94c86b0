// Stand-in for the Front's plugin API contract, version 5: a guest in an edit session, new or existing (IOrderGuestItem).
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IOrderGuestItemStub
    {
    }
}
