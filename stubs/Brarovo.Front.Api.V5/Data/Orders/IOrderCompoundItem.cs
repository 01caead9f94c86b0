// Stand-in for the Front's plugin API contract, version 5: a compound item of an order (a dish built from components).
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderCompoundItem : IOrderRootItem, IOrderCookingItem, IOrderCompoundItemStub
    {
    }
}
