// Stand-in for the Front's plugin API contract, versions 6 and 7: a delivery order as an edit session accepts it, existing or new in the session.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface IDeliveryOrderStub : IOrderStub
    {
    }

    /// <summary>A delivery order created in an edit session.</summary>
    public interface INewDeliveryOrderStub : IDeliveryOrderStub
    {
    }
}
