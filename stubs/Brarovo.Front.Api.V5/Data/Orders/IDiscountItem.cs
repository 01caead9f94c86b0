// Stand-in for the Front's plugin API contract, version 5: discount types and the discounts of an order.
namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IDiscountType
    {
    }

    public interface IDiscountItem
    {
        IDiscountType DiscountType { get; }
    }
}
