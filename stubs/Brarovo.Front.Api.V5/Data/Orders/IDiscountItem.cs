// Stand-in for the Front's plugin API contract, version 5: a discount (or increase) added to an order.
using System;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IDiscountItem
    {
        Guid Id { get; }
        IDiscountType DiscountType { get; }
    }
}
