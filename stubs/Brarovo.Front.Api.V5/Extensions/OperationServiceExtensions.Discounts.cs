// Stand-in for the Front's plugin API contract, version 5: quick operations for discounts (one edit session each).
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static partial class OperationServiceExtensions
    {
        public static void AddDiscount(this IOperationService operationService, IDiscountType discountType, IOrder order, ICredentials credentials)
        {
            var editSession = operationService.CreateEditSession();
            editSession.AddDiscount(discountType, order);
            operationService.SubmitChanges(credentials, editSession);
        }

        /// <summary>AddOrderProductItem without a size.</summary>
        public static IOrderProductItem AddOrderProductItem(this IOperationService operationService, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, ICredentials credentials)
        {
            return operationService.AddOrderProductItem(amount, product, order, guest, null, credentials);
        }
    }
}
