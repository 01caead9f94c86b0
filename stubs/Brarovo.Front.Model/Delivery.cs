// Front stand-in: delivery orders, clients and the delivery area (streets, regions).
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class Delivery
    {
        public Guid ClientId;
        public string Phone;
        public Address Address;
        public DateTime ExpectedTime;
        public TimeSpan CookingDuration;
        public Guid? ManagerId;
    }

    [Serializable]
    public sealed class Address
    {
        public Guid StreetId;
        public Guid? RegionId;
        public string House;
        public string Building;
        public string Flat;
    }

    [Serializable]
    public sealed class Client
    {
        public Guid Id;
        public string Name;
        public List<string> Phones = new List<string>();
        public string MainPhone;
        public string Email;
        public DateTime? Birthday;
    }

    [Serializable]
    public sealed class Street
    {
        public Guid Id;
        public string Name;
        public bool IsDeleted;
    }

    [Serializable]
    public sealed class Region
    {
        public Guid Id;
        public string Name;
    }

    public sealed partial class State
    {
        public Dictionary<Guid, Client> Clients = new Dictionary<Guid, Client>();
    }
}
