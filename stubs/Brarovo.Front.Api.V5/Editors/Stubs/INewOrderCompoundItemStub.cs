// Stand-in for the Front's plugin API contract, version 5: a compound item that an edit session adds.
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface INewOrderCompoundItemStub : IOrderCompoundItemStub
    {
    }
}
