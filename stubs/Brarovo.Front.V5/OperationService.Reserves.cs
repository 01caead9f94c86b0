// Front stand-in: reserves, banquets, the user of credentials and an order's expected guests in API version 5,
// mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;
using ReserveCancelReason = Brarovo.Front.Api.V5.Data.Brd.ReserveCancelReason;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IUser GetUser(ICredentials credentials)
        {
            return new UserEntity(User(credentials));
        }

        public IReserve GetReserveById(Guid reserveId)
        {
            return Read(() => new ReserveEntity(restaurant, restaurant.Reserve(reserveId)));
        }

        private static List<Guid?> TableIds(IEnumerable<ITable> tables)
        {
            return tables?.Select(table => table == null ? (Guid?)null : Id(table, nameof(tables))).ToList();
        }

        private IReserve CreateReserve(ICredentials credentials, Func<User, Reserve> create)
        {
            var user = User(credentials);
            return restaurant.Submit(() => new ReserveEntity(restaurant, create(user)));
        }

        public IReserve CreateReserve(DateTime estimatedStartTime, IClient client, ITable table, ICredentials credentials)
        {
            return CreateReserve(estimatedStartTime, client, new[] { table }, credentials);
        }

        public IReserve CreateReserve(DateTime estimatedStartTime, IClient client, IReadOnlyList<ITable> tables, ICredentials credentials)
        {
            return CreateReserve(credentials, user => restaurant.CreateReserve(user, Guid.NewGuid(), false, Id(client, nameof(client)), estimatedStartTime, TableIds(tables)));
        }

        public IReserve CreateBanquet(DateTime estimatedStartTime, IClient client, IOrder order, ICredentials credentials)
        {
            return CreateReserve(credentials, user => restaurant.CreateBanquet(user, Guid.NewGuid(), Id(client, nameof(client)), estimatedStartTime, Id(order, nameof(order))));
        }

        public IReserve CreateBanquet(DateTime estimatedStartTime, IClient client, ITable table, ICredentials credentials)
        {
            return CreateReserve(credentials, user => restaurant.CreateReserve(user, Guid.NewGuid(), true, Id(client, nameof(client)), estimatedStartTime, TableIds(new[] { table })));
        }

        public void ChangeReserveTable(ITable table, IReserve reserve, ICredentials credentials)
        {
            ChangeReserveTables(new[] { table }, reserve, credentials);
        }

        public void ChangeReserveTables(IReadOnlyList<ITable> tables, IReserve reserve, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeReserveTables(user, Id(reserve, nameof(reserve)), TableIds(tables)));
        }

        public void StartBanquet(IReserve banquet, IUser user, ICredentials credentials)
        {
            Change(credentials, by => restaurant.StartBanquet(by, Id(banquet, nameof(banquet)), Id(user, nameof(user))));
        }

        public void PrintBanquet(ICredentials credentials, IReserve banquet)
        {
            Change(credentials, user => restaurant.PrintBanquet(user, Id(banquet, nameof(banquet))));
        }

        public void PrintTableReservedCheque(ICredentials credentials, IReserve reserve)
        {
            Change(credentials, user => restaurant.PrintTableReservedCheque(user, Id(reserve, nameof(reserve))));
        }

        public void BindReserveToOrder(IReserve reserve, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.BindReserveToOrder(user, Id(reserve, nameof(reserve)), Id(order, nameof(order))));
        }

        public void ChangeReserveComment(string comment, IReserve reserve, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeReserveComment(user, Id(reserve, nameof(reserve)), comment));
        }

        public void ChangeReserveEstimatedStartTime(DateTime estimatedStartTime, IReserve reserve, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeReserveEstimatedStartTime(user, Id(reserve, nameof(reserve)), estimatedStartTime));
        }

        public void ChangeReserveGuestsCount(int guestsCount, IReserve reserve, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeReserveGuestsCount(user, Id(reserve, nameof(reserve)), guestsCount));
        }

        public void ChangeReserveDuration(TimeSpan duration, IReserve reserve, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeReserveDuration(user, Id(reserve, nameof(reserve)), duration));
        }

        public void ChangeReserveReminder(bool shouldRemind, IReserve reserve, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeReserveReminder(user, Id(reserve, nameof(reserve)), shouldRemind));
        }

        public void CancelReserve(ICredentials credentials, IReserve reserve, ReserveCancelReason cancelReason)
        {
            Change(credentials, user => restaurant.CancelReserve(user, Id(reserve, nameof(reserve)), Map.Reason(cancelReason)));
        }

        public void ReopenReserve(IReserve reserve, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ReopenReserve(user, Id(reserve, nameof(reserve))));
        }

        public void ChangeEstimatedOrderGuestsCount(int guestsCount, IOrder order, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeEstimatedOrderGuestsCount(user, Id(order, nameof(order)), guestsCount));
        }
    }
}
