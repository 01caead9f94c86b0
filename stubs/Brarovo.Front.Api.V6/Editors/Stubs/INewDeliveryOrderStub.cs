// Stand-in for the Front's plugin API contract, versions 6 and 7: a delivery order that an edit session will create.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface INewDeliveryOrderStub : INewOrderStub
    {
    }
}
