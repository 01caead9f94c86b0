// Front stand-in: reserves and banquets. A reserve books one or several tables of one section for a client from an
// estimated start time for a duration; a banquet is a reserve that is made for an order (or for tables, the order
// coming later), is started when the guests come and has a preliminary cheque. Prints are recorded, not rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public enum ReserveStatus
    {
        New,
        /// <summary>A banquet whose guests came.</summary>
        Started,
        /// <summary>A reserve whose guests came: it was activated into an order.</summary>
        Closed,
        Canceled,
    }

    /// <summary>Why a reserve was cancelled; each API version has its own names for these.</summary>
    public enum ReserveCancelReason
    {
        None,
        ClientRefused,
        ClientDidNotCome,
        ClientDidNotComeInsideHall,
        MovedToAnotherTable,
        Other,
    }

    public enum ReservePrintKind
    {
        BanquetPreliminaryCheque,
        TableReservedCheque,
    }

    [Serializable]
    public sealed class Reserve
    {
        public Guid Id;
        public bool IsBanquet;
        public Guid ClientId;
        public List<Guid> TableIds = new List<Guid>();
        public DateTime EstimatedStartTime;
        public TimeSpan Duration = Restaurant.DefaultReserveDuration;
        public int GuestsCount = 1;
        public string Comment;
        public bool ShouldRemind = true;
        public ReserveStatus Status;
        public ReserveCancelReason? CancelReason;
        /// <summary>The order the reserve is bound to (a banquet's order, or the order a reserve was activated into).</summary>
        public Guid? OrderId;
        public Guid CreatedById;
        public Guid? StartedById;
        public DateTime CreateTime;

        public bool IsActive => Status == ReserveStatus.New || Status == ReserveStatus.Started;
    }

    [Serializable]
    public sealed class ReservePrint
    {
        public Guid ReserveId;
        public ReservePrintKind Kind;
        public Guid UserId;
        public DateTime Time;
    }

    public sealed partial class State
    {
        public Dictionary<Guid, Reserve> Reserves = new Dictionary<Guid, Reserve>();
        public List<ReservePrint> ReservePrints = new List<ReservePrint>();
    }

    public sealed partial class Restaurant
    {
        public const int MinReserveGuestsCount = 1;
        public const int MaxReserveGuestsCount = 1000;
        /// <summary>In symbols: a surrogate pair counts as one.</summary>
        public const int MaxReserveCommentLength = 255;
        public static readonly TimeSpan DefaultReserveDuration = TimeSpan.FromHours(2);
        public static readonly TimeSpan MinReserveDuration = TimeSpan.FromMinutes(15);
        /// <summary>Exclusive.</summary>
        public static readonly TimeSpan MaxReserveDuration = TimeSpan.FromHours(24);

        public Reserve Reserve(Guid reserveId)
        {
            return State.Reserves.TryGetValue(reserveId, out var reserve) ? reserve : throw new Fault(FaultKind.EntityNotFound, "No such reserve.");
        }

        /// <summary>The guests the order expects: as set, else as many as it has.</summary>
        public static int EstimatedGuestsCount(Order order)
        {
            return order.EstimatedGuestsCount ?? order.Guests.Count;
        }

        /// <summary>The order's active banquet or reserve, if it has one.</summary>
        public Reserve ReserveOfOrder(Guid orderId)
        {
            return State.Reserves.Values.FirstOrDefault(reserve => reserve.IsActive && reserve.OrderId == orderId);
        }

        private static void CheckStartTime(DateTime estimatedStartTime)
        {
            Fault.Check(estimatedStartTime > DateTime.Now, "The estimated start time has passed.");
        }

        /// <summary>The tables of a reserve: each given once, all of one section.</summary>
        private List<Guid> ReserveTables(IList<Guid?> tableIds)
        {
            if (tableIds == null)
                throw new ArgumentNullException(nameof(tableIds));
            if (tableIds.Count == 0 || tableIds.Any(id => id == null))
                throw new ArgumentException("Every table of a reserve must be given.", nameof(tableIds));
            if (tableIds.Distinct().Count() != tableIds.Count)
                throw new ArgumentException("A table is listed twice.", nameof(tableIds));
            var tables = tableIds.Select(id => Table(id.Value)).ToList();
            Fault.Check(tables.Select(table => table.SectionId).Distinct().Count() == 1, "The tables of a reserve belong to one section.");
            return tables.Select(table => table.Id).ToList();
        }

        /// <summary>A reserve that may still be changed: a new one.</summary>
        private Reserve EditableReserve(Guid reserveId)
        {
            var reserve = Reserve(reserveId);
            Fault.Check(reserve.Status == ReserveStatus.New, "The reserve is not new.");
            return reserve;
        }

        private Reserve AddReserve(User user, Guid id, bool isBanquet, Guid clientId, DateTime estimatedStartTime)
        {
            CheckId(id, nameof(id));
            CheckStartTime(estimatedStartTime);
            Fault.Check(!State.Reserves.ContainsKey(id), "A reserve with this id exists.");
            var reserve = new Reserve
            {
                Id = id,
                IsBanquet = isBanquet,
                ClientId = Client(clientId).Id,
                EstimatedStartTime = estimatedStartTime,
                CreatedById = user.Id,
                CreateTime = DateTime.Now,
            };
            State.Reserves.Add(id, reserve);
            return reserve;
        }

        /// <summary>A reserve (or a banquet without an order yet) on tables. Tables that have an order may be booked.</summary>
        public Reserve CreateReserve(User user, Guid id, bool isBanquet, Guid clientId, DateTime estimatedStartTime, IList<Guid?> tableIds)
        {
            if (isBanquet)
                user.Demand(Right.Banquets);
            var tables = ReserveTables(tableIds);
            var reserve = AddReserve(user, id, isBanquet, clientId, estimatedStartTime);
            reserve.TableIds = tables;
            return reserve;
        }

        /// <summary>A banquet for an open order without printed items: it takes the order's tables and expected guests.</summary>
        public Reserve CreateBanquet(User user, Guid id, Guid clientId, DateTime estimatedStartTime, Guid orderId)
        {
            user.Demand(Right.Banquets);
            var order = EditableOrder(orderId);
            CheckStartTime(estimatedStartTime);
            Fault.Check(order.ActiveItems.All(item => !item.IsPrinted), "The order has printed items.");
            Fault.Check(ReserveOfOrder(orderId) == null, "The order has a reserve.");
            var banquet = AddReserve(user, id, true, clientId, estimatedStartTime);
            banquet.TableIds = order.TableIds.ToList();
            banquet.GuestsCount = EstimatedGuestsCount(order);
            banquet.OrderId = order.Id;
            return banquet;
        }

        /// <summary>The guests an order expects; its banquet expects as many.</summary>
        public void ChangeEstimatedOrderGuestsCount(User user, Guid orderId, int count)
        {
            if (count < MinReserveGuestsCount || count > MaxReserveGuestsCount)
                throw new ArgumentOutOfRangeException(nameof(count));
            var order = EditableOrder(orderId);
            Fault.Check(count >= order.Guests.Count, "The estimated guests count is not below the number of guests.");
            order.EstimatedGuestsCount = count;
            var banquet = ReserveOfOrder(orderId);
            if (banquet != null && banquet.IsBanquet)
                banquet.GuestsCount = count;
        }

        public void StartBanquet(User user, Guid reserveId, Guid startedById)
        {
            user.Demand(Right.Banquets);
            var banquet = Reserve(reserveId);
            Fault.Check(banquet.IsBanquet, "A reserve is not started: it is activated.");
            Fault.Check(banquet.OrderId != null && TryGetOrder(banquet.OrderId.Value) != null, "The banquet has no order.");
            Fault.Check(banquet.Status == ReserveStatus.New, "The banquet is not new.");
            banquet.Status = ReserveStatus.Started;
            banquet.StartedById = startedById;
        }

        /// <summary>The preliminary cheque of a new banquet whose order has items.</summary>
        public void PrintBanquet(User user, Guid reserveId)
        {
            var banquet = Reserve(reserveId);
            Fault.Check(banquet.IsBanquet, "A reserve has no preliminary cheque.");
            Fault.Check(banquet.Status == ReserveStatus.New, "The banquet is not new.");
            var order = banquet.OrderId == null ? null : TryGetOrder(banquet.OrderId.Value);
            Fault.Check(order != null, "The banquet has no order.");
            Fault.Check(order.ActiveItems.Any(), "The banquet's order is empty.");
            RecordReservePrint(user, banquet, ReservePrintKind.BanquetPreliminaryCheque);
        }

        public void PrintTableReservedCheque(User user, Guid reserveId)
        {
            var reserve = Reserve(reserveId);
            Fault.Check(reserve.Status == ReserveStatus.New, "The reserve is not new.");
            RecordReservePrint(user, reserve, ReservePrintKind.TableReservedCheque);
        }

        private void RecordReservePrint(User user, Reserve reserve, ReservePrintKind kind)
        {
            State.ReservePrints.Add(new ReservePrint { ReserveId = reserve.Id, Kind = kind, UserId = user.Id, Time = DateTime.Now });
        }

        /// <summary>Binds a new reserve to an open order on its tables; a reserve is bound once, an order has one.</summary>
        public void BindReserveToOrder(User user, Guid reserveId, Guid orderId)
        {
            var reserve = EditableReserve(reserveId);
            Fault.Check(reserve.OrderId == null, "The reserve is bound to an order.");
            var order = EditableOrder(orderId);
            Fault.Check(reserve.TableIds.All(order.TableIds.Contains), "The reserve and the order are on different tables.");
            Fault.Check(ReserveOfOrder(orderId) == null, "The order has a reserve.");
            reserve.OrderId = order.Id;
        }

        public void ChangeReserveComment(User user, Guid reserveId, string comment)
        {
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));
            var symbols = comment.Length - comment.Count(char.IsLowSurrogate);
            if (comment.Trim().Length == 0 || symbols > MaxReserveCommentLength)
                throw new ArgumentOutOfRangeException(nameof(comment), "A comment is 1 to " + MaxReserveCommentLength + " symbols, not blank.");
            EditableReserve(reserveId).Comment = comment;
        }

        public void ChangeReserveEstimatedStartTime(User user, Guid reserveId, DateTime estimatedStartTime)
        {
            var reserve = EditableReserve(reserveId);
            CheckStartTime(estimatedStartTime);
            reserve.EstimatedStartTime = estimatedStartTime;
        }

        /// <summary>A banquet of an order expects as many guests as its order.</summary>
        public void ChangeReserveGuestsCount(User user, Guid reserveId, int count)
        {
            if (count < MinReserveGuestsCount || count > MaxReserveGuestsCount)
                throw new ArgumentOutOfRangeException(nameof(count), "A reserve is for 1 to " + MaxReserveGuestsCount + " guests.");
            var reserve = EditableReserve(reserveId);
            var order = reserve.OrderId == null ? null : TryGetOrder(reserve.OrderId.Value);
            if (reserve.IsBanquet && order != null)
                Fault.Check(count == EstimatedGuestsCount(order), "A banquet expects as many guests as its order.");
            reserve.GuestsCount = count;
        }

        /// <summary>Whole minutes, from 15 minutes to less than a day.</summary>
        public void ChangeReserveDuration(User user, Guid reserveId, TimeSpan duration)
        {
            if (duration < MinReserveDuration || duration >= MaxReserveDuration || duration.Ticks % TimeSpan.TicksPerMinute != 0)
                throw new ArgumentOutOfRangeException(nameof(duration), "A reserve lasts whole minutes, from 15 minutes to less than a day.");
            EditableReserve(reserveId).Duration = duration;
        }

        /// <summary>A new reserve not bound to an order moves to other tables (of one section).</summary>
        public void ChangeReserveTables(User user, Guid reserveId, IList<Guid?> tableIds)
        {
            var tables = ReserveTables(tableIds);
            var reserve = EditableReserve(reserveId);
            Fault.Check(reserve.OrderId == null, "The reserve is bound to an order: it stays on the order's tables.");
            reserve.TableIds = tables;
        }

        public void ChangeReserveReminder(User user, Guid reserveId, bool shouldRemind)
        {
            EditableReserve(reserveId).ShouldRemind = shouldRemind;
        }

        public void CancelReserve(User user, Guid reserveId, ReserveCancelReason reason)
        {
            var reserve = EditableReserve(reserveId);
            reserve.Status = ReserveStatus.Canceled;
            reserve.CancelReason = reason;
        }

        /// <summary>A cancelled reserve (not a banquet) becomes new again.</summary>
        public void ReopenReserve(User user, Guid reserveId)
        {
            var reserve = Reserve(reserveId);
            Fault.Check(!reserve.IsBanquet, "A banquet is not reopened.");
            Fault.Check(reserve.Status == ReserveStatus.Canceled, "Only a cancelled reserve is reopened.");
            reserve.Status = ReserveStatus.New;
            reserve.CancelReason = null;
        }

        /// <summary>The guests of a new reserve (not a banquet) came: an order is opened on its tables and the reserve closes.</summary>
        public Order ActivateReserve(User user, Guid reserveId, Guid orderId)
        {
            var reserve = Reserve(reserveId);
            Fault.Check(!reserve.IsBanquet, "A banquet is started, not activated.");
            Fault.Check(reserve.Status == ReserveStatus.New, "The reserve is not new.");
            Fault.Check(reserve.OrderId == null, "The reserve is bound to an order.");
            var order = CreateOrder(user, orderId, reserve.TableIds.Select(id => (Guid?)id).ToList());
            order.EstimatedGuestsCount = reserve.GuestsCount;
            reserve.OrderId = order.Id;
            reserve.Status = ReserveStatus.Closed;
            return order;
        }
    }
}
