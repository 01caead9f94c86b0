// Front stand-in: the cooking groups of order items, part of what changes in the restaurant.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public sealed partial class State
    {
        /// <summary>The cooking group of each grouped item: item id to group id.</summary>
        public Dictionary<Guid, Guid> CookingGroups = new Dictionary<Guid, Guid>();
    }
}
