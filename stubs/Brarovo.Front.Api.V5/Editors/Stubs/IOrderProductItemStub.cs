// Stand-in for the Front's plugin API contract, version 5: a product item in an edit session, new or existing (IOrderProductItem).
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IOrderProductItemStub : IOrderCookingItemStub
    {
    }
}
