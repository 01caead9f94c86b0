// Stand-in for the Front's plugin API contract, version 5: an order type.
namespace Brarovo.Front.Api.V5.Data.Organization
{
    public interface IOrderType
    {
        string Name { get; }
        OrderServiceType OrderServiceType { get; }
    }
}
