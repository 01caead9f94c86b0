// Stand-in for the Front's plugin API contract, versions 6 and 7: an order's tables and expected guests.
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api.Data.Orders
{
    public partial interface IOrder
    {
        IReadOnlyList<ITable> Tables { get; }

        /// <summary>As set, else as many as the order has guests.</summary>
        int EstimatedGuestsCount { get; }
    }
}
