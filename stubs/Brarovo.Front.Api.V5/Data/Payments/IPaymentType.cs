// Stand-in for the Front's plugin API contract, version 5: a payment type.
namespace Brarovo.Front.Api.V5.Data.Payments
{
    public interface IPaymentType
    {
    }
}
