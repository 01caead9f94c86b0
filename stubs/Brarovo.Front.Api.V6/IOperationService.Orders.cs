// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (orders part).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IOrder GetOrderById(Guid orderId);

        void DeleteOrder(ICredentials credentials, IOrder order);

        void RenameOrderGuest(Guid guestId, string name, IOrder order, ICredentials credentials);

        /// <summary>The last guest of an order and a guest with items cannot be deleted (ConstraintViolationException).</summary>
        void DeleteOrderGuest(IOrder order, IOrderGuestItem guest, ICredentials credentials);

        IOrderServiceItem AddOrderServiceItem(IProduct product, IOrder order, IOrderGuestItem guest, ICredentials credentials);

        /// <summary>Deletes an item that is not printed yet; printed items are removed with a write-off.</summary>
        void DeleteOrderItem(IOrder order, IOrderRootItem orderItem, ICredentials credentials);

        void ChangeOrderCookingItemCourse(OrderItemCourse course, IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials);

        /// <summary>Splits the given amount off into a new item and returns it; the amount must stay below the item's.</summary>
        IOrderCookingItem SplitOrderCookingItem(decimal amount, IOrder order, IOrderCookingItem orderCookingItem, ICredentials credentials);

        void StartProductsCooking(ICredentials credentials, IOrder order, IReadOnlyList<IOrderCookingItem> orderCookingItems);

        /// <summary>Sets the price of an open-price product item.</summary>
        void SetOpenPrice(decimal price, IOrderProductItem orderProductItem, IOrder order, ICredentials credentials);

        IRemovalType GetRemovalTypeById(Guid removalTypeId);

        IOrderType GetOrderTypeById(Guid orderTypeId);

        IReadOnlyList<IOrderType> GetOrderTypes();

        void ChangePriceCategory(IPriceCategory priceCategory, IOrder order, ICredentials credentials);

        /// <summary>Returns the order to the price category it would have by default.</summary>
        void ResetPriceCategory(IOrder order, ICredentials credentials);

#if V7
        /// <summary>The suites always pass false for <paramref name="flag"/>; what it switches is not shown.</summary>
        void AddOrderExternalData(string key, string value, bool flag, IOrder order, ICredentials credentials);

        /// <summary>Null when the order has no data under the key.</summary>
        string TryGetOrderExternalDataByKey(IOrder order, string key);
#else
        void AddOrderExternalData(string key, string value, IOrder order, ICredentials credentials);

        /// <summary>Null when the order has no data under the key.</summary>
        string TryGetOrderExternalDataByKey(Guid orderId, string key);
#endif
    }
}
