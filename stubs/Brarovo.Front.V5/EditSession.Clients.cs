// Front stand-in: the client changes that the edit session of API version 5 records, and the clients a submit created.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    /// <summary>A stub may stand for an entity that is not of an order: then it reads that entity back itself.</summary>
    internal sealed partial class Stub : INewClientStub
    {
        /// <summary>For a stub of an entity that is not of an order: reads it after the submit.</summary>
        public Func<Restaurant, Snapshot> Read { get; set; }
    }

    internal sealed partial class EditSession
    {
        private static List<ClientPhone> Phones(IEnumerable<PhoneDto> phones)
        {
            return phones?.Select(phone => phone == null ? null : new ClientPhone { Value = phone.PhoneValue, IsMain = phone.IsMain }).ToList();
        }

        public INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, string cardNumber, DateTime birthday,
            IPriceCategory priceCategory, IDiscountType discountType)
        {
            var copies = Phones(phones);
            var priceCategoryId = OptionalId(priceCategory);
            var discountTypeId = OptionalId(discountType);
            var stub = new Stub(null, id) { Read = r => new ClientEntity(r.Client(id)) };
            return Add(stub, user =>
            {
                restaurant.CheckClientCardGrants(priceCategoryId, discountTypeId);
                restaurant.CreateClient(user, id, name, copies, cardNumber, birthday);
            });
        }

        public INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, string cardNumber, DateTime birthday)
        {
            return CreateClient(id, name, phones, cardNumber, birthday, null, null);
        }

        private static Address Address(AddressDto address)
        {
            if (address == null)
                return null;
            return new Address
            {
                StreetId = address.StreetId,
                RegionId = address.RegionId == Guid.Empty ? (Guid?)null : address.RegionId,
                House = address.House,
                Building = address.Building,
                Flat = address.Flat,
                Entrance = address.Entrance,
                Floor = address.Floor,
                Doorphone = address.Doorphone,
                AdditionalInfo = address.AdditionalInfo,
                Index = address.Index,
            };
        }

        public void ChangeClientAddresses(List<AddressDto> addresses, int defaultAddressIndex, IClientStub client)
        {
            var list = addresses?.Select(Address).ToList();
            var clientId = OptionalId(client);
            Changes.Add(user => restaurant.ChangeClient(user, clientId, c => restaurant.SetAddresses(c, list, defaultAddressIndex)));
        }

        public void ChangeClientCardNumber(string cardNumber, IClientStub client, IPriceCategory priceCategory, IDiscountType discountType)
        {
            var clientId = OptionalId(client);
            var priceCategoryId = OptionalId(priceCategory);
            var discountTypeId = OptionalId(discountType);
            Changes.Add(user =>
            {
                restaurant.CheckClientCardGrants(priceCategoryId, discountTypeId);
                restaurant.ChangeClient(user, clientId, c => restaurant.SetCardNumber(c, cardNumber));
            });
        }
    }

    internal sealed partial class SubmittedEntities
    {
        public IClient Get(INewClientStub stub) => (IClient)Get((object)stub);
    }
}
