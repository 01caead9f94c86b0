// Front stand-in: the snapshots of delivery orders and what belongs to them that API version 5 hands to a suite.
using System;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class AddressEntity : RemoteObject, IAddress
    {
        public AddressEntity(Restaurant restaurant, Address address)
        {
            var street = restaurant.State.Streets.FirstOrDefault(s => s.Id == address.StreetId);
            Street = street == null ? null : new StreetEntity(restaurant, street);
            var region = restaurant.Regions.FirstOrDefault(r => r.Id == address.RegionId);
            Region = region == null ? null : new RegionEntity(region);
            House = address.House;
            Building = address.Building;
            Flat = address.Flat;
            Entrance = address.Entrance;
            Floor = address.Floor;
            Doorphone = address.Doorphone;
            AdditionalInfo = address.AdditionalInfo;
            Index = address.Index;
        }

        public IStreet Street { get; }
        public IRegion Region { get; }
        public string House { get; }
        public string Building { get; }
        public string Flat { get; }
        public string Entrance { get; }
        public string Floor { get; }
        public string Doorphone { get; }
        public string AdditionalInfo { get; }
        public string Index { get; }
    }

    internal sealed class CityEntity : Snapshot, ICity
    {
        public CityEntity(City city) : base(city.Id)
        {
            Name = city.Name;
        }

        public string Name { get; }
    }

    internal sealed class NamedEntity : Snapshot, IMarketingSource, IDeliveryCancelCause
    {
        public NamedEntity(NamedEntry entry) : base(entry.Id)
        {
            Name = entry.Name;
        }

        public string Name { get; }
    }

    internal sealed class RemovalTypeEntity : Snapshot, IRemovalType
    {
        public RemovalTypeEntity(RemovalType type) : base(type.Id)
        {
        }
    }

    internal sealed class DeliveryOrderEntity : OrderEntity, IDeliveryOrder
    {
        public DeliveryOrderEntity(Restaurant restaurant, Order order) : base(restaurant, order)
        {
            var delivery = restaurant.State.Deliveries[order.Id];
            DeliveryStatus = Map.DeliveryStatus(delivery.Status);
            Number = delivery.Number;
            Client = delivery.ClientId == null ? null : new ClientEntity(restaurant.Client(delivery.ClientId.Value));
            Phone = delivery.Phone;
            Address = delivery.Address == null ? null : new AddressEntity(restaurant, delivery.Address);
            Operator = User(restaurant, delivery.OperatorId);
            Courier = User(restaurant, delivery.CourierId);
            CreateTime = delivery.CreateTime;
            ExpectedDeliverTime = delivery.ExpectedDeliverTime;
            Comment = delivery.Comment;
            HasProblem = delivery.HasProblem;
            ProblemComment = delivery.ProblemComment;
            SplitBetweenPersons = delivery.SplitBetweenPersons;
            var source = restaurant.MarketingSources.FirstOrDefault(s => s.Id == delivery.MarketingSourceId);
            MarketingSource = source == null ? null : new NamedEntity(source);
            OriginName = delivery.OriginName;
            EstimatedGuestsCount = Restaurant.EstimatedGuestsCount(order);
            ResultSum = restaurant.ResultSums(order).Order;
        }

        private static IUser User(Restaurant restaurant, Guid? userId)
        {
            var user = restaurant.Users.FirstOrDefault(u => u.Id == userId);
            return user == null ? null : new UserEntity(user);
        }

        public DeliveryStatus DeliveryStatus { get; }
        public int? Number { get; }
        public IClient Client { get; }
        public string Phone { get; }
        public IAddress Address { get; }
        public IUser Operator { get; }
        public IUser Courier { get; }
        public DateTime CreateTime { get; }
        public DateTime ExpectedDeliverTime { get; }
        public string Comment { get; }
        public bool HasProblem { get; }
        public string ProblemComment { get; }
        public bool SplitBetweenPersons { get; }
        public IMarketingSource MarketingSource { get; }
        public string OriginName { get; }
        public int EstimatedGuestsCount { get; }
        public decimal ResultSum { get; }
    }
}
