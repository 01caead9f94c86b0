// Front stand-in: the edit session of API version 7: the named forms of creating a client and a delivery order that
// the printed orders suite uses.
#if V7
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, AddressDto address, DateTime? birthday)
        {
            var stub = CreateClient(id, name, phones, (string)null, birthday);
            if (address != null)
                ChangeClientAddresses(new[] { address }, 0, stub);
            return stub;
        }

        public INewDeliveryOrderStub CreateDeliveryOrder(int deliveryOrderCustomNumber, DateTime startTime, string phone, AddressDto orderAddress,
            DateTime pickedUpTime, IOrderType orderType, IClientStub client, IUser user, TimeSpan timeSpan, bool service)
        {
            return CreateDeliveryOrder(Guid.NewGuid(), Guid.NewGuid(), deliveryOrderCustomNumber, startTime, phone, orderAddress, pickedUpTime,
                orderType, client, user, timeSpan, service);
        }
    }
}
#endif
