// Stand-in for the Front's plugin API contract, versions 6 and 7: which orders must have an order type; the member names and meanings differ between versions.
namespace Brarovo.Front.Api.Data.Organization
{
    public enum OrderTypeFillRequirements
    {
#if V7
        NotRequired,
        Open,
        Issue,
        Print
#else
        None,
        DeliveryOrders,
        TakeoutOrders,
        TakeoutAndDeliveryOrders
#endif
    }
}
