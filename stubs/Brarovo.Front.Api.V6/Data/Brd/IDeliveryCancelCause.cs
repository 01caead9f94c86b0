// Stand-in for the Front's plugin API contract, versions 6 and 7: why a delivery was cancelled.
namespace Brarovo.Front.Api.Data.Brd
{
    public interface IDeliveryCancelCause
    {
        string Name { get; }
    }
}
