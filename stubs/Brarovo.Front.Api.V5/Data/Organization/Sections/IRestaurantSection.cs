// Stand-in for the Front's plugin API contract, version 5: a section of the restaurant (hall, bar, ...).
using System.Collections.Generic;

namespace Brarovo.Front.Api.V5.Data.Organization.Sections
{
    public interface IRestaurantSection
    {
        string Name { get; }
        IReadOnlyList<ITable> Tables { get; }
    }
}
