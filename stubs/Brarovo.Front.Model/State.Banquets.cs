// Front stand-in: banquets (reserves with an order), part of what changes in the restaurant.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public sealed partial class State
    {
        public Dictionary<Guid, Reserve> Reserves = new Dictionary<Guid, Reserve>();
    }

    [Serializable]
    public sealed class Reserve
    {
        public Guid Id;
        /// <summary>For a banquet: its order.</summary>
        public Guid? OrderId;
        public Guid ClientId;
        public DateTime EstimatedStartTime;
        public bool IsStarted;
        public DateTime? StartTime;
    }
}
