// Stand-in for the Front's plugin API contract, version 5: an order item that is cooked (its amount and course can be changed).
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderCookingItem : IOrderRootItem, IOrderCookingItemStub
    {
    }
}
