// Front stand-in: the delivery data of orders, part of what changes in the restaurant.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public sealed partial class State
    {
        /// <summary>Per delivery order (by order id): where and when it goes.</summary>
        public Dictionary<Guid, Delivery> Deliveries = new Dictionary<Guid, Delivery>();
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
    public sealed class Delivery
    {
        public Guid OrderId;
        public int Number;
        public string Phone;
        public Address Address;
        public DateTime ExpectedTime;
        public Guid? ClientId;
        public Guid ManagerId;
        public TimeSpan CookingDuration;
        public Guid? CancelCauseId;
        public string CancelComment;
    }

    [Serializable]
    public sealed class DeliveryCancelCause
    {
        public Guid Id;
        public string Name;
    }


    [Serializable]
    public sealed class Region
    {
        public Guid Id;
        public string Name;
    }
}
