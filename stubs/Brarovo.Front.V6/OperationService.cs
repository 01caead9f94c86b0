// Front stand-in: the operation service of API version 6 (or 7), mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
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

        public IOrder GetOrderById(Guid orderId)
        {
            return Read(() => new OrderEntity(restaurant, restaurant.Order(orderId)));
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

#if !V7
        public IReadOnlyList<IGroupModifier> GetCommonGroupModifiersByCompoundItemTemplate(ICompoundItemTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException(nameof(template));
            return Read(() => ((CompoundTemplateEntity)template).GetCommonGroupModifiers(null));
        }
#endif

        public IReadOnlyList<IPriceCategory> GetPriceCategories()
        {
            return Read(() => restaurant.PriceCategories.Select(category => new PriceCategoryEntity(category)).ToList<IPriceCategory>());
        }

        public IRestaurant GetHostRestaurant()
        {
            return new RestaurantEntity();
        }

#if V7
        public ITerminalsGroup GetHostTerminalsGroup()
        {
            return new TerminalsGroupEntity();
        }

        public IReadOnlyList<IRestaurantSection> GetTerminalsGroupRestaurantSections(ITerminalsGroup terminalsGroup)
        {
            if (terminalsGroup == null)
                throw new ArgumentNullException(nameof(terminalsGroup));
            return Sections();
        }
#else
        public IReadOnlyList<IRestaurantSection> GetRestaurantSections()
        {
            return Sections();
        }
#endif

        private IReadOnlyList<IRestaurantSection> Sections()
        {
            return Read(() => restaurant.Sections.Select(section => new SectionEntity(restaurant, section)).ToList<IRestaurantSection>());
        }

        public IRemovalType GetRemovalTypeById(Guid removalTypeId)
        {
            return Read(() => new RemovalTypeEntity(restaurant.RemovalTypes.FirstOrDefault(type => type.Id == removalTypeId)
                ?? throw new Fault(FaultKind.EntityNotFound, "No such removal type.")));
        }

        public IOrderType GetOrderTypeById(Guid orderTypeId)
        {
            return Read(() => new OrderTypeEntity(restaurant.OrderType(orderTypeId)));
        }

        public IReadOnlyList<IOrderType> GetOrderTypes()
        {
            return Read(() => restaurant.OrderTypes.Where(type => !type.IsDeleted).Select(type => new OrderTypeEntity(type)).ToList<IOrderType>());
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

        public IOrderServiceItem AddOrderServiceItem(IProduct product, IOrder order, IOrderGuestItem guest, ICredentials credentials)
        {
            var id = Guid.NewGuid();
            var orderId = Id(order, nameof(order));
            Change(credentials, user => restaurant.AddProductItem(user, orderId, id, Id(product, nameof(product)), 1, Id(guest, nameof(guest)), null, 1));
            return Read(() => (IOrderServiceItem)ItemEntity.Create(restaurant, restaurant.Order(orderId), restaurant.Order(orderId).Item(id)));
        }

        public void DeleteOrderItem(IOrder order, IOrderRootItem orderItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteItem(user, Id(order, nameof(order)), Id(orderItem, nameof(orderItem))));
        }

        public void ChangeOrderCookingItemCourse(OrderItemCourse course, IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeCourse(user, Id(order, nameof(order)), Id(orderCookingItem, nameof(orderCookingItem)), Map.Course(course)));
        }

        public IOrderCookingItem SplitOrderCookingItem(decimal amount, IOrder order, IOrderCookingItem orderCookingItem, ICredentials credentials)
        {
            var orderId = Id(order, nameof(order));
            var itemId = Id(orderCookingItem, nameof(orderCookingItem));
            var user = User(credentials);
            return restaurant.Submit(() =>
            {
                var part = restaurant.Split(user, orderId, itemId, amount, Guid.NewGuid());
                return (IOrderCookingItem)ItemEntity.Create(restaurant, restaurant.Order(orderId), part);
            });
        }

        public void StartProductsCooking(ICredentials credentials, IOrder order, IReadOnlyList<IOrderCookingItem> orderCookingItems)
        {
            Change(credentials, user => restaurant.StartCooking(user, Id(order, nameof(order)), Ids(orderCookingItems, nameof(orderCookingItems))));
        }

        private static List<Guid> Ids<T>(IEnumerable<T> items, string name)
        {
            if (items == null)
                throw new ArgumentNullException(name);
            return items.Select(item => Id(item, name)).ToList();
        }

        public void SetOpenPrice(decimal price, IOrderProductItem orderProductItem, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.SetOpenPrice(user, Id(order, nameof(order)), Id(orderProductItem, nameof(orderProductItem)), price));
        }

        public void ChangePriceCategory(IPriceCategory priceCategory, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangePriceCategory(user, Id(order, nameof(order)), Id(priceCategory, nameof(priceCategory))));
        }

        public void ResetPriceCategory(IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangePriceCategory(user, Id(order, nameof(order)), null));
        }

#if V7
        public void AddOrderExternalData(string key, string value, bool flag, IOrder order, ICredentials credentials)
#else
        public void AddOrderExternalData(string key, string value, IOrder order, ICredentials credentials)
#endif
        {
            Change(credentials, user => restaurant.AddExternalData(user, Id(order, nameof(order)), key, value));
        }

#if V7
        public string TryGetOrderExternalDataByKey(IOrder order, string key)
        {
            var orderId = Id(order, nameof(order));
#else
        public string TryGetOrderExternalDataByKey(Guid orderId, string key)
        {
#endif
            return Read(() => restaurant.Order(orderId).ExternalData.TryGetValue(key, out var value) ? value : null);
        }

        public void PrintOrderItems(ICredentials credentials, IOrder order, IReadOnlyList<IOrderCookingItem> orderCookingItems)
        {
            Change(credentials, user => restaurant.PrintItems(user, Id(order, nameof(order)), Ids(orderCookingItems, nameof(orderCookingItems))));
        }

        public void PrintBillCheque(ICredentials credentials, IOrder order, PrinterSelectionMode printerSelectionMode)
        {
            restaurant.PrintBillCheque(User(credentials), Id(order, nameof(order)));
        }

        public void BillOrder(ICredentials credentials, IOrder order, int value)
        {
            Change(credentials, user => restaurant.Bill(user, Id(order, nameof(order))));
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
