// Stand-in for the Front's plugin API contract, version 5: the status of an order.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public enum OrderStatus
    {
        New,
        BILL_CHEQUE_PRINTED,
        Closed,
        /// <summary>The bill cheque is printed, by its other name.</summary>
        Bill = BILL_CHEQUE_PRINTED,
    }
}
