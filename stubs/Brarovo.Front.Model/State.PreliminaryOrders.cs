// Front stand-in: the preliminary orders, part of what changes in the restaurant.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public sealed partial class State
    {
        public Dictionary<Guid, PreliminaryOrder> PreliminaryOrders = new Dictionary<Guid, PreliminaryOrder>();
    }
}
