// Front stand-in: the base of every object the stand-in hands to a suite over remoting; it lives as long as the server.
using System;

namespace Brarovo.Front.Model
{
    public abstract class RemoteObject : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
