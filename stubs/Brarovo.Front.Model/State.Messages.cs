// Front stand-in: the messages shown on the Front's screen, part of what changes in the restaurant.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public sealed partial class State
    {
        public List<ScreenMessage> Messages = new List<ScreenMessage>();
    }
}
