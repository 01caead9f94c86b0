// Stand-in for the Front's plugin API contract, versions 6 and 7: why a reserve was cancelled; the member names differ
// between versions.
namespace Brarovo.Front.Api.Data.Brd
{
    public enum ReserveCancelReason
    {
#if V7
        ClientRefused,
        Neglected,
        NeglectedInsideHall,
        Cancelled,
#else
        None,
        UserCancel,
        ToAnotherTable,
        Fake,
#endif
    }
}
