// Stand-in for the Front's plugin API contract, versions 6 and 7: a payment type.
using System;

namespace Brarovo.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
    }
}
