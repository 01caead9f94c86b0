// Stand-in for the Front's plugin API contract, version 5: a compound item in an edit session, new or existing (IOrderCompoundItem).
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IOrderCompoundItemStub : IOrderCookingItemStub
    {
    }
}
