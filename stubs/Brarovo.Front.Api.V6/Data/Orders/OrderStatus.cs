// Stand-in for the Front's plugin API contract, versions 6 and 7: the status of an order.
namespace Brarovo.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        /// <summary>The bill cheque is printed; the order takes no new items.</summary>
        Bill,
        Closed
    }
}
