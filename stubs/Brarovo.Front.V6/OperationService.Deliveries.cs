// Front stand-in: the operation service of API version 6 (or 7): delivery area, staff, discounts, moving items.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Discounts;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IReadOnlyList<IStreet> GetActiveStreets()
        {
            return Read(() => restaurant.Streets.Where(street => !street.IsDeleted).Select(street => new StreetEntity(street)).ToList<IStreet>());
        }

        public IReadOnlyList<IRegion> GetRegions()
        {
            return Read(() => restaurant.Regions.Select(region => new RegionEntity(region)).ToList<IRegion>());
        }

        public IReadOnlyList<IUser> GetUsers()
        {
            return Read(() => restaurant.Users.Select(user => new UserEntity(user)).ToList<IUser>());
        }

        public IDiscountType GetDiscountTypeById(Guid discountTypeId)
        {
            return Read(() => new DiscountTypeEntity(restaurant.DiscountType(discountTypeId)));
        }

        public void AddDiscount(IDiscountType discountType, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.AddDiscount(user, Id(order, nameof(order)), Id(discountType, nameof(discountType))));
        }

        public void MoveOrderItemToAnotherOrder(IOrderRootItem orderItem, IOrder sourceOrder, IOrderGuestItem destinationGuest, IOrder destinationOrder, ICredentials credentials)
        {
            Change(credentials, user => restaurant.MoveItem(user, Id(sourceOrder, nameof(sourceOrder)), Id(orderItem, nameof(orderItem)),
                Id(destinationOrder, nameof(destinationOrder)), Id(destinationGuest, nameof(destinationGuest))));
        }

        public void MoveOrderItemToAnotherGuest(IOrderRootItem orderItem, IOrderGuestItem destinationGuest, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.MoveItemToGuest(user, Id(order, nameof(order)), Id(orderItem, nameof(orderItem)), Id(destinationGuest, nameof(destinationGuest))));
        }
    }
}
