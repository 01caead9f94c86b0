// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (restaurant and sections part).
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IRestaurant GetHostRestaurant();

#if V7
        ITerminalsGroup GetHostTerminalsGroup();

        IReadOnlyList<IRestaurantSection> GetTerminalsGroupRestaurantSections(ITerminalsGroup terminalsGroup);
#else
        IReadOnlyList<IRestaurantSection> GetRestaurantSections();
#endif
    }
}
