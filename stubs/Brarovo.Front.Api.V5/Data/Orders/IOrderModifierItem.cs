// Stand-in for the Front's plugin API contract, version 5: a modifier item of an order.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public partial interface IOrderModifierItem
    {
        decimal? TaxPercent { get; }
    }
}
