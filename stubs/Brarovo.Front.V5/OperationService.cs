// Front stand-in: the operation service of API version 5, mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService : RemoteObject, IOperationService
    {
        private readonly Restaurant restaurant;

        public OperationService(Restaurant restaurant)
        {
            this.restaurant = restaurant;
        }

        public ICredentials AuthenticateByPin(string pin)
        {
            return new Credentials(restaurant.AuthenticateByPin(pin));
        }

        private static User User(ICredentials credentials)
        {
            if (credentials == null)
                throw new ArgumentNullException(nameof(credentials));
            return ((Credentials)credentials).User;
        }

        /// <summary>Runs one change as a submit of its own, by the user of <paramref name="credentials"/>.</summary>
        private void Change(ICredentials credentials, Action<User> change)
        {
            var user = User(credentials);
            restaurant.Submit(() => change(user));
        }

        private T Read<T>(Func<T> read)
        {
            return restaurant.Locked(read);
        }

        private static List<Guid> Ids<T>(IEnumerable<T> items, string name)
        {
            if (items == null)
                throw new ArgumentNullException(name);
            return items.Select(item => Id(item, name)).ToList();
        }

        public IEditSession CreateEditSession()
        {
            return new EditSession(restaurant);
        }

        public ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            var user = User(credentials);
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
            var session = (EditSession)editSession;
            return restaurant.Submit(() =>
            {
                foreach (var change in session.Changes)
                    change(user);
                foreach (var check in session.Checks)
                    check();
                return new SubmittedEntities(restaurant, session.Stubs);
            });
        }

        public IProduct GetProductById(Guid productId)
        {
            return Read(() => new ProductEntity(restaurant, restaurant.Product(productId)));
        }

        public IReadOnlyList<IProductSize> GetProductScaleSizes(IProductScale scale)
        {
            var id = Id(scale, nameof(scale));
            return Read(() => restaurant.Scales.First(s => s.Id == id).Sizes.Select(size => new SizeEntity(size)).ToList<IProductSize>());
        }

        public IReadOnlyList<IGroupModifier> GetCommonGroupModifiersByCompoundItemTemplate(ICompoundItemTemplate template)
        {
            return Read(() => Template(template).GetGroupModifiers(false));
        }

        public IReadOnlyList<IRestaurantSection> GetRestaurantSections()
        {
            return Read(() => restaurant.Sections.Select(section => new SectionEntity(section)).ToList<IRestaurantSection>());
        }

        public IReadOnlyList<IOrderType> GetOrderTypes()
        {
            return Read(() => restaurant.OrderTypes.Where(type => !type.IsDeleted).Select(type => new OrderTypeEntity(type)).ToList<IOrderType>());
        }

        public IOrderType GetOrderTypeById(Guid orderTypeId)
        {
            return Read(() => new OrderTypeEntity(restaurant.OrderType(orderTypeId)));
        }

        public IOrder GetOrderById(Guid orderId)
        {
            return Read(() => new OrderEntity(restaurant, restaurant.Order(orderId)));
        }

        public void DeleteOrder(ICredentials credentials, IOrder order)
        {
            Change(credentials, user => restaurant.DeleteOrder(user, Id(order, nameof(order))));
        }

        public void RenameOrderGuest(Guid guestId, string name, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.RenameGuest(user, Id(order, nameof(order)), guestId, name));
        }

        public void DeleteOrderGuest(IOrder order, IOrderGuestItem guest, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteGuest(user, Id(order, nameof(order)), Id(guest, nameof(guest))));
        }

        public void ChangeOrderCookingItemCourse(OrderItemCourse course, IOrderCookingItem cookingItem, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeCourse(user, Id(order, nameof(order)), Id(cookingItem, nameof(cookingItem)), Map.Course(course)));
        }

        public void DeleteOrderItem(IOrder order, IOrderRootItem item, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteItem(user, Id(order, nameof(order)), Id(item, nameof(item))));
        }

        public IOrderServiceItem AddOrderServiceItem(IProduct service, IOrder order, IOrderGuestItem guest, ICredentials credentials)
        {
            var id = Guid.NewGuid();
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.AddProductItem(user, orderId, id, Id(service, nameof(service)), 1, Id(guest, nameof(guest)), null, 1));
            return Read(() => (IOrderServiceItem)ItemEntity.Create(restaurant, restaurant.Order(orderId), restaurant.Order(orderId).Item(id)));
        }

        public void StartProductsCooking(ICredentials credentials, IOrder order, IReadOnlyList<IOrderCookingItem> items)
        {
            Change(credentials, user => restaurant.StartCooking(user, Id(order, nameof(order)), Ids(items, nameof(items))));
        }

        public void AddOrderExternalData(string key, string data, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.AddExternalData(user, Id(order, nameof(order)), key, data));
        }

        public string TryGetOrderExternalDataByKey(Guid orderId, string key)
        {
            return Read(() => restaurant.Order(orderId).ExternalData.TryGetValue(key, out var data) ? data : null);
        }

        public void PrintOrderItems(ICredentials credentials, IOrder order, IReadOnlyList<IOrderRootItem> items)
        {
            Change(credentials, user => restaurant.PrintItems(user, Id(order, nameof(order)), Ids(items, nameof(items))));
        }

        public void PrintBillCheque(ICredentials credentials, IOrder order)
        {
            restaurant.PrintBillCheque(User(credentials), Id(order, nameof(order)));
        }
    }

    internal sealed class Credentials : RemoteObject, ICredentials
    {
        public Credentials(User user)
        {
            User = user;
        }

        public User User { get; }
    }
}
