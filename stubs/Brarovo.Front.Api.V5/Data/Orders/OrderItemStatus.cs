// Stand-in for the Front's plugin API contract, version 5: the status of an order item.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public enum OrderItemStatus
    {
        ADDED,
        PRINTED,
        SERVED,
        BILL_CHECK_PRINTED,
        /// <summary>Served, by its other name.</summary>
        Served = SERVED,
        /// <summary>Printed and cooking, by its other name.</summary>
        Cooking = PRINTED,
    }
}
