// Stand-in for the Front's plugin API contract, versions 6 and 7: a payment type.
namespace Brarovo.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        string Name { get; }
    }
}
