// Stand-in for the Front's plugin API contract, version 5: a delivery order.
using System;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IDeliveryOrder : IOrder, IDeliveryOrderStub
    {
        DeliveryStatus DeliveryStatus { get; }
        int? Number { get; }
        IClient Client { get; }
        string Phone { get; }
        /// <summary>Null for a delivery that the client fetches.</summary>
        IAddress Address { get; }
        IUser Operator { get; }
        IUser Courier { get; }
        DateTime CreateTime { get; }
        DateTime ExpectedDeliverTime { get; }
        string Comment { get; }
        bool HasProblem { get; }
        string ProblemComment { get; }
        bool SplitBetweenPersons { get; }
        IMarketingSource MarketingSource { get; }
        /// <summary>Null until set; set once.</summary>
        string OriginName { get; }
        /// <summary>At least the number of guests.</summary>
        int EstimatedGuestsCount { get; }
        /// <summary>The full sum after discounts and increases.</summary>
        decimal ResultSum { get; }
    }
}
