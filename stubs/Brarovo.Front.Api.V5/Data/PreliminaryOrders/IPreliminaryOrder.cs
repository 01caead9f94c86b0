// Stand-in for the Front's plugin API contract, version 5: a preliminary order (items ordered ahead, not yet an
// order of a table).
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.V5.Data.PreliminaryOrders
{
    public interface IPreliminaryOrder
    {
        Guid Id { get; }

        /// <summary>0 to 50 characters, or null.</summary>
        string Number { get; }

        /// <summary>The name of where the order comes from: 1 to 20 characters, not blank, or null.</summary>
        string OriginName { get; }

        IReadOnlyList<PreliminaryOrderItemProduct> Products { get; }
    }
}
