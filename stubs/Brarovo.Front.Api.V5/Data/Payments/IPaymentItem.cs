// Stand-in for the Front's plugin API contract, version 5: a payment item of an order.
namespace Brarovo.Front.Api.V5.Data.Payments
{
    public interface IPaymentItem
    {
        decimal Sum { get; }
    }
}
