// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (streets and regions part).
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>The streets deliveries go to, without deleted ones.</summary>
        IReadOnlyList<IStreet> GetActiveStreets();

        IReadOnlyList<IRegion> GetRegions();
    }
}
