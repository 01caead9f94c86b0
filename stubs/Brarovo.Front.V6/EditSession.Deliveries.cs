// Front stand-in: the edit session of API version 6: clients and delivery orders.
#if !V7
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, string email, DateTime? birthday)
        {
            var numbers = phones?.Select(phone => phone?.PhoneValue).ToList();
            var main = phones?.FirstOrDefault(phone => phone != null && phone.IsMain)?.PhoneValue;
            return Add(new Stub(null, id), user => restaurant.CreateClient(user, id, name, numbers, main, email, birthday));
        }

        public INewOrderStub CreateDeliveryOrder(int number, DateTime openTime, string phone, AddressDto customerAddress, DateTime deliveryExpectedTime,
            IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan cookingDuration)
        {
            var id = Guid.NewGuid();
            return Add(new Stub(null, id), user =>
            {
                if (customerAddress == null)
                    throw new ArgumentNullException(nameof(customerAddress));
                var address = new Address
                {
                    StreetId = customerAddress.StreetId,
                    RegionId = customerAddress.RegionId == Guid.Empty ? (Guid?)null : customerAddress.RegionId,
                    House = customerAddress.House,
                    Building = customerAddress.Building,
                    Flat = customerAddress.Flat,
                };
                restaurant.CreateDeliveryOrder(user, id, number, openTime, phone, address, deliveryExpectedTime, Id(orderType, nameof(orderType)),
                    Id(customerId, nameof(customerId)), deliveryManager == null ? (Guid?)null : Id(deliveryManager, nameof(deliveryManager)), cookingDuration);
            });
        }
    }
}
#endif
