// Stand-in for the Front's plugin API contract, versions 6 and 7: a modifier added to an order item.
namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderModifierItem
    {
        /// <summary>Null when the modifier is not taxed.</summary>
        decimal? TaxPercent { get; }
    }
}
