// Stand-in for the Front's plugin API contract, versions 6 and 7: a discount or increase added to an order.
using System;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IDiscountItem
    {
        Guid Id { get; }
        IDiscountType DiscountType { get; }
    }
}
