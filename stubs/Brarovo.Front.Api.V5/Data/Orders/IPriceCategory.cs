// Stand-in for the Front's plugin API contract, version 5: a price category.
using System;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IPriceCategory
    {
        Guid Id { get; }
        string Name { get; }
    }
}
