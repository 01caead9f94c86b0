// Front stand-in: the operation service of API version 5, clients, discount types and price categories.
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Orders;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IReadOnlyList<IDiscountType> GetDiscountTypes()
        {
            return Read(() => restaurant.DiscountTypes.Select(type => new DiscountTypeEntity(type)).ToList<IDiscountType>());
        }

        public IReadOnlyList<IPriceCategory> GetPriceCategories()
        {
            return Read(() => restaurant.PriceCategories.Select(category => new PriceCategoryEntity(category)).ToList<IPriceCategory>());
        }
    }
}
