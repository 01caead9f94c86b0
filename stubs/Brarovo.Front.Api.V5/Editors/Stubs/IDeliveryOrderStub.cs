// Stand-in for the Front's plugin API contract, version 5: a delivery order, existing or created by an edit session.
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IDeliveryOrderStub : IOrderStub
    {
    }

    public interface INewDeliveryOrderStub : IDeliveryOrderStub
    {
    }
}
