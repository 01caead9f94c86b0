// Stand-in for the Front's plugin API contract, version 6: an edit session (clients and delivery orders).
#if !V7
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>A client with a name (not blank) and phones; email and birthday may be null.</summary>
        INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, string email, DateTime? birthday);

        /// <summary>A delivery order (no table) of a delivery order type, for the client, to the address.</summary>
        INewOrderStub CreateDeliveryOrder(int number, DateTime openTime, string phone, AddressDto customerAddress, DateTime deliveryExpectedTime,
            IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan cookingDuration);
    }
}
#endif
