// Stand-in for the Front's plugin API contract, version 5: the status of a reserve or banquet.
namespace Brarovo.Front.Api.V5.Data.Brd
{
    public enum ReserveStatus
    {
        New,
        /// <summary>A banquet whose guests came.</summary>
        Started,
        /// <summary>A reserve that was activated into an order.</summary>
        Closed,
        /// <summary>A cancelled reserve (named by no suite; the status a cancelled reserve reads back with).</summary>
        Canceled,
    }
}
