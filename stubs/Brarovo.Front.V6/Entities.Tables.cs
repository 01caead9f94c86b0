// Front stand-in: an order's tables and expected guests, as API version 6 (or 7) returns them.
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Service
{
    internal partial class OrderEntity
    {
        public IReadOnlyList<ITable> Tables { get; }
        public int EstimatedGuestsCount { get; }
    }
}
