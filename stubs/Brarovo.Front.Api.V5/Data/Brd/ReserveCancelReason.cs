// Stand-in for the Front's plugin API contract, version 5: why a reserve is cancelled.
namespace Brarovo.Front.Api.V5.Data.Brd
{
    public enum ReserveCancelReason
    {
        ClientRefused,
        ClientNotAppeared,
        Other,
    }
}
