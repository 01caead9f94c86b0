// Stand-in for the Front's plugin API contract, version 5: a component of a compound item.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderCompoundItemComponent
    {
        decimal? TaxPercent { get; }
    }
}
