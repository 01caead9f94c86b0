// Stand-in for the Front's plugin API contract, versions 6 and 7: a discount (or increase) type and a discount of an order.
namespace Brarovo.Front.Api.Data.Orders
{
    public interface IDiscountType
    {
        string Name { get; }
    }

    /// <summary>A discount (or increase) applied to an order.</summary>
    public interface IDiscountItem
    {
        IDiscountType DiscountType { get; }
    }
}
