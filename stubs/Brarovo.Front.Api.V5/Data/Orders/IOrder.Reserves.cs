// Stand-in for the Front's plugin API contract, version 5: an order's tables and expected guests (reserves and
// banquets read them).
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Organization.Sections;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public partial interface IOrder
    {
        IReadOnlyList<ITable> Tables { get; }

        /// <summary>As set, else as many as the order's guests.</summary>
        int EstimatedGuestsCount { get; }
    }
}
