// Stand-in for the Front's plugin API contract, version 5: an order.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public partial interface IOrder : IOrderStub
    {
        Guid Id { get; }
        IReadOnlyList<IOrderGuestItem> Guests { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        decimal FullSum { get; }
        OrderStatus Status { get; }
        /// <summary>The sum of the order's processed payment items.</summary>
        decimal ProcessedPaymentsSum { get; }

        /// <summary>Null until an order type is set.</summary>
        IOrderType Type { get; }
    }
}
