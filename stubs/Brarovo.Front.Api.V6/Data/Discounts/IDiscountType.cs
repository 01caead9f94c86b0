// Stand-in for the Front's plugin API contract, versions 6 and 7: a discount (or an increase) that may be applied to orders.
using System;

namespace Brarovo.Front.Api.Data.Discounts
{
    public interface IDiscountType
    {
        Guid Id { get; }

        string Name { get; }
    }
}
