// Stand-in for the Front's plugin API contract, version 5: shorter forms of edit session calls (guests, delivery orders).
using System;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static partial class EditSessionExtensions
    {
        /// <summary>Adds a guest with a default name.</summary>
        public static INewOrderGuestItemStub AddOrderGuest(this IEditSession editSession, IOrderStub orderStub)
        {
            return editSession.AddOrderGuest(null, orderStub);
        }

        /// <summary>Creates a delivery order under new ids, with the duration given.</summary>
        public static INewDeliveryOrderStub CreateDeliveryOrder(this IEditSession editSession, int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration)
        {
            return editSession.CreateDeliveryOrder(Guid.NewGuid(), Guid.NewGuid(), number, createTime, phone, address, expectedDeliverTime, orderType, client,
                deliveryOperator, duration);
        }
    }
}
