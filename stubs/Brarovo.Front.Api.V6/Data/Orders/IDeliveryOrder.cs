// Stand-in for the Front's plugin API contract, versions 6 and 7: a delivery order: an order without tables, of a delivery order type.
namespace Brarovo.Front.Api.Data.Orders
{
    public interface IDeliveryOrder : IOrder
    {
    }
}
