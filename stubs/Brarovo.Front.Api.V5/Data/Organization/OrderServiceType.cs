// Stand-in for the Front's plugin API contract, version 5: how the orders of an order type are served.
namespace Brarovo.Front.Api.V5.Data.Organization
{
    public enum OrderServiceType
    {
        Common,
        DeliveryByCourier,
        DeliveryByClient
    }
}
