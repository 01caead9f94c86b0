// Stand-in for the Front's plugin API contract, version 5: a product item that an edit session adds.
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface INewOrderProductItemStub : IOrderProductItemStub
    {
    }
}
