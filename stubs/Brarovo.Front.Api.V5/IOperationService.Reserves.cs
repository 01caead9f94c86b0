// Stand-in for the Front's plugin API contract, version 5: the operation service (reserves and banquets part).
// A reserve books tables of one section for a client; a banquet is a reserve for an order, started when the guests
// come. The estimated start time lies ahead (else ConstraintViolationException); what changes is a new reserve.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>The user signed in with the credentials.</summary>
        IUser GetUser(ICredentials credentials);

        IReserve GetReserveById(Guid reserveId);

        IReserve CreateReserve(DateTime estimatedStartTime, IClient client, ITable table, ICredentials credentials);

        /// <summary>Tables: none null (ArgumentException), none twice (ArgumentException), all of one section.</summary>
        IReserve CreateReserve(DateTime estimatedStartTime, IClient client, IReadOnlyList<ITable> tables, ICredentials credentials);

        /// <summary>A banquet for an open order without printed items; it takes the order's tables and expected guests.
        /// Needs the right to make banquets (PermissionDeniedException).</summary>
        IReserve CreateBanquet(DateTime estimatedStartTime, IClient client, IOrder order, ICredentials credentials);

        /// <summary>A banquet on a table, without an order yet.</summary>
        IReserve CreateBanquet(DateTime estimatedStartTime, IClient client, ITable table, ICredentials credentials);

        /// <summary>A new reserve not bound to an order moves to another table.</summary>
        void ChangeReserveTable(ITable table, IReserve reserve, ICredentials credentials);

        /// <summary>A new reserve not bound to an order moves to other tables (checked as on creation).</summary>
        void ChangeReserveTables(IReadOnlyList<ITable> tables, IReserve reserve, ICredentials credentials);

        /// <summary>Starts a new banquet that has an order; needs the right to make banquets.</summary>
        void StartBanquet(IReserve banquet, IUser user, ICredentials credentials);

        /// <summary>The preliminary cheque of a new banquet whose order has items.</summary>
        void PrintBanquet(ICredentials credentials, IReserve banquet);

        /// <summary>The cheque of a new reserve that shows its tables reserved.</summary>
        void PrintTableReservedCheque(ICredentials credentials, IReserve reserve);

        /// <summary>Binds a new reserve to an open order on its tables; a reserve is bound once.</summary>
        void BindReserveToOrder(IReserve reserve, IOrder order, ICredentials credentials);

        /// <summary>1 to 255 symbols, not blank (ArgumentOutOfRangeException).</summary>
        void ChangeReserveComment(string comment, IReserve reserve, ICredentials credentials);

        void ChangeReserveEstimatedStartTime(DateTime estimatedStartTime, IReserve reserve, ICredentials credentials);

        /// <summary>1 to 1000 (ArgumentOutOfRangeException); a banquet of an order expects as many guests as the order.</summary>
        void ChangeReserveGuestsCount(int guestsCount, IReserve reserve, ICredentials credentials);

        /// <summary>Whole minutes, from 15 minutes to less than a day (ArgumentOutOfRangeException).</summary>
        void ChangeReserveDuration(TimeSpan duration, IReserve reserve, ICredentials credentials);

        /// <summary>A new reserve reminds by default.</summary>
        void ChangeReserveReminder(bool shouldRemind, IReserve reserve, ICredentials credentials);

        void CancelReserve(ICredentials credentials, IReserve reserve, ReserveCancelReason cancelReason);

        /// <summary>A cancelled reserve (not a banquet) becomes new again.</summary>
        void ReopenReserve(IReserve reserve, ICredentials credentials);

        /// <summary>1 to 1000 (ArgumentOutOfRangeException), not below the order's guests; the order's banquet follows.</summary>
        void ChangeEstimatedOrderGuestsCount(int guestsCount, IOrder order, ICredentials credentials);
    }
}
