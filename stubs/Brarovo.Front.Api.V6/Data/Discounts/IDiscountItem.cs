// Stand-in for the Front's plugin API contract, versions 6 and 7: a discount applied to an order.
using System;

namespace Brarovo.Front.Api.Data.Discounts
{
    public interface IDiscountItem
    {
        Guid Id { get; }

        IDiscountType DiscountType { get; }
    }
}
