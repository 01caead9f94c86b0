// Stand-in for the Front's plugin API contract, versions 6 and 7: the status of a reserve or banquet.
namespace Brarovo.Front.Api.Data.Brd
{
    public enum ReserveStatus
    {
        New,
#if !V7
        /// <summary>Version 6 also names a new (active, not yet started) reserve so.</summary>
        Active = New,
#endif
        /// <summary>A banquet whose guests came.</summary>
        Started,
        /// <summary>A reserve that was activated into an order.</summary>
        Closed,
        Canceled,
    }
}
