// Front stand-in: a user of the restaurant and the rights the suites rely on.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public enum Right
    {
        /// <summary>Open a second order on a table that has one.</summary>
        OrderOnOccupiedTable,
        ChangePriceCategory,
        /// <summary>Create and start banquets.</summary>
        Banquets,
        /// <summary>Add and delete an order's discounts and increases.</summary>
        EditDiscounts,
        /// <summary>Move items from one order to another.</summary>
        MoveItems,
        /// <summary>Print the bill cheque of another waiter's order.</summary>
        BillOtherWaitersOrder,
        /// <summary>Cancel a bill cheque.</summary>
        CancelBill,
        ManageCafeSession,
        CancelDelivery,
        ProcessPrepay,
        EditPayments,
        PayOrder,
        CreateBanquet,
        CancelDeliveries,
    }

    public sealed class User
    {
        public User(Guid id, string name, string pin, params Right[] rights)
        {
            Id = id;
            Name = name;
            Pin = pin;
            Rights = new HashSet<Right>(rights);
        }

        public Guid Id { get; }
        public string Name { get; }
        public string Pin { get; }
        public HashSet<Right> Rights { get; }

        /// <summary>The names of the sections where the user opens orders; empty for every section.</summary>
        public HashSet<string> Sections { get; } = new HashSet<string>();

        public void Demand(Right right)
        {
            if (!Rights.Contains(right))
                throw new Fault(FaultKind.PermissionDenied, string.Format("{0} has no right {1}.", Name, right)) { Right = right };
        }
    }
}
