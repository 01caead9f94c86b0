// Stand-in for the Front's plugin API contract, versions 6 and 7: how an order of a type is served; the member names differ between versions.
namespace Brarovo.Front.Api.Data.Organization
{
    public enum OrderServiceTypes
    {
#if V7
        Common,
        PersonalDelivery,
        Bring,
        /// <summary>A centralized delivery.</summary>
        DeliveryByClient,
        /// <summary>A delivery whose way (courier or pickup) the order type does not fix.</summary>
        DeliveryService,
        /// <summary>Served in a dining room other than at the tables; no delivery.</summary>
        DiningRoom,
        /// <summary>The same service type as <see cref="PersonalDelivery"/>, under the name some suites use.</summary>
        Delivery = PersonalDelivery,
#else
        CommonOrder,
        DeliveryByCourier,
        DeliveryByClient,
        CentralizedDelivery,
        /// <summary>A delivery whose way (courier or pickup) the order type does not fix.</summary>
        Delivery,
        /// <summary>The same service type as <see cref="DeliveryByCourier"/>, under the name some suites use.</summary>
        DeliveryService = DeliveryByCourier,
        /// <summary>The same service type as <see cref="DeliveryByCourier"/>, under the name the compound items suite uses.</summary>
        CourierDelivery = DeliveryByCourier,
#endif
    }
}
