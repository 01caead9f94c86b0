// Front stand-in: which orders take prepayments (preliminary payment items).
using System;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>Only a delivery or a banquet's order takes a preliminary payment; any other order gives
        /// ConstraintViolation.</summary>
        private void CheckTakesPreliminaryPayments(Guid orderId)
        {
            var order = Order(orderId);
            var reserve = ReserveOfOrder(orderId);
            Fault.Check(IsDelivery(order) || (reserve != null && reserve.IsBanquet),
                "Only a delivery or a banquet's order takes a preliminary payment.");
        }
    }
}
