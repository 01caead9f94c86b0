// Front stand-in: the snapshots of clients, discount types and price categories that API version 5 hands to a suite.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class ClientEntity : Snapshot, IClient
    {
        public ClientEntity(Client client) : base(client.Id)
        {
            Name = client.Name;
            Surname = client.Surname;
            CardNumber = client.CardNumber;
            Phones = client.Phones.Select(phone => new PhoneEntity(phone)).ToList<IPhone>();
            Comment = client.Comment;
            BirthDate = client.Birthday;
            Emails = client.Emails.Select(email => new EmailEntity(email)).ToList<IEmail>();
        }

        public string Name { get; }
        public string Surname { get; }
        public string CardNumber { get; }
        public IReadOnlyList<IPhone> Phones { get; }
        public string Comment { get; }
        public DateTime? BirthDate { get; }
        public IReadOnlyList<IEmail> Emails { get; }
    }

    internal sealed class EmailEntity : RemoteObject, IEmail
    {
        public EmailEntity(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    internal sealed class PhoneEntity : RemoteObject, IPhone
    {
        public PhoneEntity(ClientPhone phone)
        {
            Value = phone.Value;
            IsMain = phone.IsMain;
        }

        public string Value { get; }
        public bool IsMain { get; }
    }

    internal sealed class StreetEntity : Snapshot, IStreet
    {
        public StreetEntity(Restaurant restaurant, Street street) : base(street.Id)
        {
            Name = street.Name;
            City = new CityEntity(restaurant.City(street.CityId));
        }

        public string Name { get; }
        public ICity City { get; }
    }

    internal sealed class RegionEntity : Snapshot, IRegion
    {
        public RegionEntity(Region region) : base(region.Id)
        {
            Name = region.Name;
        }

        public string Name { get; }
    }
}
