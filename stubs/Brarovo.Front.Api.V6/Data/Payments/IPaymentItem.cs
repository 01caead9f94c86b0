// Stand-in for the Front's plugin API contract, versions 6 and 7: a payment of an order.
using System;

namespace Brarovo.Front.Api.Data.Payments
{
    public interface IPaymentItem
    {
        Guid Id { get; }
        decimal Sum { get; }
    }
}
