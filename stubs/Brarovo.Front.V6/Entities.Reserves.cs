// Front stand-in: reserves, banquets and their clients as API version 6 (or 7) returns them, and how this version
// names the reserve statuses and cancel reasons.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Model;
using Model = Brarovo.Front.Model;
using ReserveStatus = Brarovo.Front.Api.Data.Brd.ReserveStatus;
using ReserveCancelReason = Brarovo.Front.Api.Data.Brd.ReserveCancelReason;

namespace Brarovo.Front.Service
{
    internal static class ReserveMap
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

        /// <summary>Each cancel reason of this version with the restaurant's.</summary>
        private static readonly KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>[] Reasons =
        {
#if V7
            new KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>(ReserveCancelReason.ClientRefused, Model.ReserveCancelReason.ClientRefused),
            new KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>(ReserveCancelReason.Neglected, Model.ReserveCancelReason.ClientDidNotCome),
            new KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>(ReserveCancelReason.NeglectedInsideHall, Model.ReserveCancelReason.ClientDidNotComeInsideHall),
            new KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>(ReserveCancelReason.Cancelled, Model.ReserveCancelReason.Other),
#else
            new KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>(ReserveCancelReason.None, Model.ReserveCancelReason.None),
            new KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>(ReserveCancelReason.UserCancel, Model.ReserveCancelReason.ClientRefused),
            new KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>(ReserveCancelReason.ToAnotherTable, Model.ReserveCancelReason.MovedToAnotherTable),
            new KeyValuePair<ReserveCancelReason, Model.ReserveCancelReason>(ReserveCancelReason.Fake, Model.ReserveCancelReason.Other),
#endif
        };

        public static Model.ReserveCancelReason Reason(ReserveCancelReason reason)
        {
            foreach (var pair in Reasons)
                if (pair.Key == reason)
                    return pair.Value;
            throw new ArgumentOutOfRangeException(nameof(reason));
        }

        public static ReserveCancelReason? Reason(Model.ReserveCancelReason? reason)
        {
            foreach (var pair in Reasons)
                if (pair.Value == reason)
                    return pair.Key;
            return null;
        }
    }

    internal sealed class ReserveEntity : Snapshot, IReserve
    {
        public ReserveEntity(Restaurant restaurant, Reserve reserve) : base(reserve.Id)
        {
            Status = ReserveMap.Status(reserve.Status);
            CancelReason = ReserveMap.Reason(reserve.CancelReason);
            GuestsCount = reserve.GuestsCount;
            Tables = reserve.TableIds.Select(id => new TableEntity(restaurant.Table(id))).ToList<ITable>();
            Client = new ClientEntity(restaurant.Client(reserve.ClientId));
            Comment = reserve.Comment;
            ShouldRemind = reserve.ShouldRemind;
        }

        public ReserveStatus Status { get; }
        public ReserveCancelReason? CancelReason { get; }
        public int GuestsCount { get; }
        public IReadOnlyList<ITable> Tables { get; }
        public IClient Client { get; }
        public string Comment { get; }
        public bool ShouldRemind { get; }
    }
}
