// Front stand-in: the snapshots of clients, streets, regions and discounts that API version 6 (or 7) hands to a suite.
using System;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Discounts;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class ClientEntity : Snapshot
    {
        public ClientEntity(Client client) : base(client.Id)
        {
            Name = client.Name;
        }

        public string Name { get; }
    }

    internal sealed class StreetEntity : Snapshot, IStreet
    {
        public StreetEntity(Street street) : base(street.Id)
        {
            Name = street.Name;
        }

        public string Name { get; }
    }

    internal sealed class RegionEntity : Snapshot, IRegion
    {
        public RegionEntity(Region region) : base(region.Id)
        {
            Name = region.Name;
        }

        public string Name { get; }
    }

    internal sealed class DiscountTypeEntity : Snapshot, IDiscountType
    {
        public DiscountTypeEntity(DiscountType type) : base(type.Id)
        {
            Name = type.Name;
        }

        public string Name { get; }
    }

    internal sealed class DiscountItemEntity : Snapshot, IDiscountItem
    {
        public DiscountItemEntity(Restaurant restaurant, AppliedDiscount discount) : base(discount.Id)
        {
            DiscountType = new DiscountTypeEntity(restaurant.DiscountType(discount.DiscountTypeId));
        }

        public IDiscountType DiscountType { get; }
    }
}
