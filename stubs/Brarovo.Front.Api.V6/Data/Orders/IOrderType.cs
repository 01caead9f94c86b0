// Stand-in for the Front's plugin API contract, versions 6 and 7: an order type.
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderType
    {
        string Name { get; }
        OrderServiceTypes OrderServiceType { get; }
    }
}
