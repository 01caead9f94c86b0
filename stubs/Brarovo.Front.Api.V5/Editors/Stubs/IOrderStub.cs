// Stand-in for the Front's plugin API contract, version 5: an order in an edit session, new (INewOrderStub) or existing (IOrder).
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IOrderStub
    {
    }
}
