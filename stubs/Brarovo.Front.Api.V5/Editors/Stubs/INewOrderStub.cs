// Stand-in for the Front's plugin API contract, version 5: an order that an edit session creates.
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface INewOrderStub : IOrderStub
    {
    }
}
