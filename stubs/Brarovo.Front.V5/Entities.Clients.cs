// Front stand-in: the snapshots of clients, discount types and price categories that API version 5 hands to a suite.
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
        }

        public string Name { get; }
        public string Surname { get; }
        public string CardNumber { get; }
    }

    internal sealed class DiscountTypeEntity : Snapshot, IDiscountType
    {
        public DiscountTypeEntity(Model.DiscountType type) : base(type.Id)
        {
            Name = type.Name;
            Deleted = type.IsDeleted;
            IsActive = type.IsActive;
            CanApplyByDiscountCard = type.CanApplyByCard;
            CanApplyByCardNumber = type.CanApplyByCard;
        }

        public string Name { get; }
        public bool Deleted { get; }
        public bool IsActive { get; }
        public bool CanApplyByDiscountCard { get; }
        public bool CanApplyByCardNumber { get; }
    }

    internal sealed class PriceCategoryEntity : Snapshot, IPriceCategory
    {
        public PriceCategoryEntity(PriceCategory category) : base(category.Id)
        {
            Name = category.Name;
        }

        public string Name { get; }
    }
}
