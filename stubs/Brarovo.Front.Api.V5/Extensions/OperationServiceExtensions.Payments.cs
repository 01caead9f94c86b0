// Stand-in for the Front's plugin API contract, version 5: quick operations for payments (one edit session each).
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static partial class OperationServiceExtensions
    {
        /// <summary>Adds a product item in the given course (Starter: the course an item gets when none is chosen).</summary>
        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize productSize, ICredentials credentials, OrderItemCourse course)
        {
            var item = operationService.AddOrderProductItem(amount, product, order, guest, productSize, credentials);
            if (course == OrderItemCourse.Starter)
                return item;
            operationService.ChangeOrderCookingItemCourse(course, item, operationService.GetOrderById(order.Id), credentials);
            return item;
        }
    }
}
