// Front stand-in: reserves, banquets, users and an order's tables and expected guests as API version 5 returns them,
// and how version 5 names the reserve statuses and cancel reasons.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Model;
using Model = Brarovo.Front.Model;
using ReserveStatus = Brarovo.Front.Api.V5.Data.Brd.ReserveStatus;
using ReserveCancelReason = Brarovo.Front.Api.V5.Data.Brd.ReserveCancelReason;

namespace Brarovo.Front.Service
{
    internal static partial class Map
    {
        public static ReserveStatus Status(Model.ReserveStatus status)
        {
            switch (status)
            {
                case Model.ReserveStatus.Started: return ReserveStatus.Started;
                case Model.ReserveStatus.Closed: return ReserveStatus.Closed;
                case Model.ReserveStatus.Canceled: return ReserveStatus.Canceled;
                default: return ReserveStatus.New;
            }
        }

        public static Model.ReserveCancelReason Reason(ReserveCancelReason reason)
        {
            switch (reason)
            {
                case ReserveCancelReason.ClientRefused: return Model.ReserveCancelReason.ClientRefused;
                case ReserveCancelReason.ClientNotAppeared: return Model.ReserveCancelReason.ClientDidNotCome;
                case ReserveCancelReason.Other: return Model.ReserveCancelReason.Other;
                default: throw new ArgumentOutOfRangeException(nameof(reason));
            }
        }
    }

    internal sealed class ReserveEntity : Snapshot, IReserve
    {
        public ReserveEntity(Restaurant restaurant, Reserve reserve) : base(reserve.Id)
        {
            Status = Map.Status(reserve.Status);
            GuestsCount = reserve.GuestsCount;
            Tables = reserve.TableIds.Select(id => new TableEntity(restaurant.Table(id))).ToList<ITable>();
            Client = new ClientEntity(restaurant.Client(reserve.ClientId));
            Comment = reserve.Comment;
            ShouldRemind = reserve.ShouldRemind;
        }

        public ReserveStatus Status { get; }
        public int GuestsCount { get; }
        public IReadOnlyList<ITable> Tables { get; }
        public IClient Client { get; }
        public string Comment { get; }
        public bool ShouldRemind { get; }
    }

    internal sealed class UserEntity : Snapshot, IUser
    {
        public UserEntity(User user) : base(user.Id)
        {
            Name = user.Name;
        }

        public string Name { get; }
    }

    internal partial class OrderEntity
    {
        public IReadOnlyList<ITable> Tables { get; }
        public int EstimatedGuestsCount { get; }
    }
}
