// Front stand-in: the expected time of a delivery is not before the delivery was created.
using System;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public void ChangeDeliveryExpectedDeliverTime(User user, Guid orderId, DateTime expectedDeliverTime)
        {
            ChangeDelivery(user, orderId, delivery =>
            {
                Fault.Check(expectedDeliverTime >= delivery.CreateTime, "A delivery is not expected before it was created.");
                delivery.ExpectedDeliverTime = expectedDeliverTime;
            });
        }
    }
}
