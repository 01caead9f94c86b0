// Stand-in for the Front's plugin API contract, versions 6 and 7: a service item (a time-paid service) of an order.
namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderServiceItem : IOrderRootItem
    {
        /// <summary>Null when the item is not taxed.</summary>
        decimal? TaxPercent { get; }
    }
}
