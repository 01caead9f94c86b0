// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (delivery area and staff).
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Organization;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IReadOnlyList<IStreet> GetActiveStreets();

        IReadOnlyList<IRegion> GetRegions();

        IReadOnlyList<IUser> GetUsers();
    }
}
