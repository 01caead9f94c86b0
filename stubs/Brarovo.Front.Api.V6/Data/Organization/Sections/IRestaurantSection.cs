// Stand-in for the Front's plugin API contract, versions 6 and 7: a section (hall) of the restaurant.
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api.Data.Organization.Sections
{
    public interface IRestaurantSection
    {
        string Name { get; }
        IReadOnlyList<ITable> Tables { get; }
#if V7

        /// <summary>The price category of the section's orders that set none; null for none.</summary>
        IPriceCategory DefaultPriceCategory { get; }
#endif
    }
}
