// Stand-in for the Front's plugin API contract, version 5: a price category (version 5 keeps it with the orders).
using System;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IPriceCategory
    {
        Guid Id { get; }
        string Name { get; }
    }
}
