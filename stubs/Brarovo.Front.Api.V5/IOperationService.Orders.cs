// Stand-in for the Front's plugin API contract, version 5: the operation service (orders, guests, items).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IOrder GetOrderById(Guid orderId);

        void DeleteOrder(ICredentials credentials, IOrder order);

        void RenameOrderGuest(Guid guestId, string name, IOrder order, ICredentials credentials);

        /// <summary>A guest who is the order's only one or who has items gives ConstraintViolationException, a guest
        /// not in the order EntityNotFoundException.</summary>
        void DeleteOrderGuest(IOrder order, IOrderGuestItem guest, ICredentials credentials);

        void ChangeOrderCookingItemCourse(OrderItemCourse course, IOrderCookingItem cookingItem, IOrder order, ICredentials credentials);

        /// <summary>Refused (ConstraintViolationException) once the item is cooking or the order billed.</summary>
        void DeleteOrderItem(IOrder order, IOrderRootItem item, ICredentials credentials);

        IOrderServiceItem AddOrderServiceItem(IProduct service, IOrder order, IOrderGuestItem guest, ICredentials credentials);

        /// <summary>Starts cooking printed items.</summary>
        void StartProductsCooking(ICredentials credentials, IOrder order, IReadOnlyList<IOrderCookingItem> items);

        /// <summary>Stores a string under a key, in an order of any status; an empty key, a key over 255 characters
        /// or data over 32000 characters gives ArgumentOutOfRangeException.</summary>
        void AddOrderExternalData(string key, string data, IOrder order, ICredentials credentials);

        /// <summary>The data stored under the key, or null.</summary>
        string TryGetOrderExternalDataByKey(Guid orderId, string key);
    }
}
