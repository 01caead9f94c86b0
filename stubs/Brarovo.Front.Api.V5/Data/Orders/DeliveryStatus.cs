// Stand-in for the Front's plugin API contract, version 5: the states of a delivery order.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public enum DeliveryStatus
    {
        /// <summary>Taken, not yet sent: the first state of a delivery.</summary>
        WaitingForCook,
        OnWay,
        Delivered,
        Closed,
        Cancelled,
    }
}
