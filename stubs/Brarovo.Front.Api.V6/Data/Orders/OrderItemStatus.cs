// Stand-in for the Front's plugin API contract, versions 6 and 7: the status of an order item; the member names differ between versions.
namespace Brarovo.Front.Api.Data.Orders
{
    public enum OrderItemStatus
    {
        Added,
#if V7
        Removed,
#else
        Printed,
#endif
        CookingStarted,
        Served
    }
}
