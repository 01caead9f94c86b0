// Stand-in for the Front's plugin API contract, version 5: a cooking item in an edit session, new or existing (IOrderCookingItem).
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IOrderCookingItemStub
    {
    }
}
