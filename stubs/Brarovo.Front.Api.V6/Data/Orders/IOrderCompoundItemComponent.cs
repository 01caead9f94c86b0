// Stand-in for the Front's plugin API contract, versions 6 and 7: a component (primary or secondary half) of a compound item.
namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderCompoundItemComponent
    {
        /// <summary>Null when the component is not taxed.</summary>
        decimal? TaxPercent { get; }
    }
}
