// Stand-in for the Front's plugin API contract, versions 6 and 7: a delivery order as the Front returns it.
namespace Brarovo.Front.Api.Data.Orders
{
    /// <summary>An order that is delivered to a client (or taken away); it is an order in every other respect.</summary>
    public interface IDeliveryOrder : IOrder
    {
    }
}
