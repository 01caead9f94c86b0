// Stand-in for the Front's plugin API contract, versions 6 and 7: a product item as an edit session accepts it, existing or new in the session.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface IOrderProductItemStub : IOrderCookingItemStub
    {
    }
}
