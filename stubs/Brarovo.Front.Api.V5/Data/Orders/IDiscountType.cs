// Stand-in for the Front's plugin API contract, version 5: a discount (or increase) type of the settings.
using System;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IDiscountType
    {
        Guid Id { get; }
        string Name { get; }
        bool Deleted { get; }
        bool IsActive { get; }
        bool CanApplyByDiscountCard { get; }
        bool CanApplyByCardNumber { get; }
    }
}
