// Stand-in for the Front's plugin API contract, versions 6 and 7: the restaurant the Front serves.
namespace Brarovo.Front.Api.Data.Organization
{
    public interface IRestaurant
    {
        OrderTypeFillRequirements OrderTypeFillRequirements { get; }
    }
}
