// Stand-in for the Front's plugin API contract, versions 6 and 7: a section (hall) of the restaurant.
using System.Collections.Generic;

namespace Brarovo.Front.Api.Data.Organization.Sections
{
    public interface IRestaurantSection
    {
        string Name { get; }
        IReadOnlyList<ITable> Tables { get; }
    }
}
