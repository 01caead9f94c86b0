// Stand-in for the Front's plugin API contract, versions 6 and 7: an order item that the kitchen cooks.
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderCookingItem : IOrderRootItem, IOrderCookingItemStub
    {
        decimal Amount { get; }
    }
}
