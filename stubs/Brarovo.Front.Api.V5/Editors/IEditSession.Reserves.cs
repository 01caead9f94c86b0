// Stand-in for the Front's plugin API contract, version 5: an edit session's reserves and banquets.
using System;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        INewReserveStub CreateReserve(DateTime estimatedStartTime, IClientStub client, ITable table);

        /// <summary>A banquet on a table, without an order yet.</summary>
        INewReserveStub CreateBanquet(DateTime estimatedStartTime, IClientStub client, ITable table);

        /// <summary>A banquet for an order: it takes the order's tables and expected guests.</summary>
        INewReserveStub CreateBanquet(DateTime estimatedStartTime, IClientStub client, IOrderStub order);

        /// <summary>The guests of a reserve came: opens an order on its tables (returned) and closes the reserve.
        /// A banquet is started instead (ConstraintViolationException on submit).</summary>
        INewOrderStub ActivateReserve(IReserveStub reserve);
    }
}
