// Stand-in for the Front's plugin API contract, versions 6 and 7: a delivery order, its status and cancel causes.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Orders
{
    /// <summary>A snapshot of a delivery order; snapshots of one order are equal by Id.</summary>
    public interface IDeliveryOrder : IOrder, IDeliveryOrderStub
    {
        DeliveryStatus DeliveryStatus { get; }
        int? Number { get; }
        IClient Client { get; }
        string Phone { get; }

        /// <summary>Null for an order the client picks up.</summary>
        IAddress Address { get; }

        /// <summary>The employee who took the order; null when none was given.</summary>
        IUser Operator { get; }

        /// <summary>Null until a courier is set.</summary>
        IUser Courier { get; }

        DateTime CreateTime { get; }
        DateTime ExpectedDeliverTime { get; }
        string Comment { get; }
        bool HasProblem { get; }
        string ProblemComment { get; }
        bool SplitBetweenPersons { get; }
        IMarketingSource MarketingSource { get; }

        /// <summary>The name of the place the order came from; null until it is set, and it is set once.</summary>
        string OriginName { get; }

        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public enum DeliveryStatus
    {
#if V7
        New,
#else
        WaitingAccepting,
#endif
        OnWay,
        Delivered,
        Closed,
        Cancelled,
    }

    public interface IDeliveryCancelCause
    {
        Guid Id { get; }
        string Name { get; }
    }
}
