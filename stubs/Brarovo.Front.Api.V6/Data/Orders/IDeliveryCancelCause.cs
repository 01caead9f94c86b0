// Stand-in for the Front's plugin API contract, versions 6 and 7: a cause for cancelling a delivery.
namespace Brarovo.Front.Api.Data.Orders
{
    public interface IDeliveryCancelCause
    {
        string Name { get; }
    }
}
