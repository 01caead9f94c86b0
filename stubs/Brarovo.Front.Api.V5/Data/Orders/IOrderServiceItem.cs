// Stand-in for the Front's plugin API contract, version 5: a service item of an order.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderServiceItem
    {
        decimal? TaxPercent { get; }
    }
}
