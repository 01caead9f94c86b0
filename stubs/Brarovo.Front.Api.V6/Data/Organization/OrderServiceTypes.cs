// Stand-in for the Front's plugin API contract, versions 6 and 7: how an order of a type is served; the member names differ between versions.
namespace Brarovo.Front.Api.Data.Organization
{
    public enum OrderServiceTypes
    {
#if V7
        Common,
        PersonalDelivery,
        Bring,
#else
        CommonOrder,
        DeliveryByCourier,
        DeliveryByClient,
        /// <summary>The same service type as <see cref="DeliveryByCourier"/>, by its other name.</summary>
        CourierDelivery = DeliveryByCourier,
#endif
    }
}
