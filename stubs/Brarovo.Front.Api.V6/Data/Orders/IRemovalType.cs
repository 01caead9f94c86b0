// Stand-in for the Front's plugin API contract, versions 6 and 7: a reason type for removing printed items.
namespace Brarovo.Front.Api.Data.Orders
{
    public interface IRemovalType
    {
    }
}
