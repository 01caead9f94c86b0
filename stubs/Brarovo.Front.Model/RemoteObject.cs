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

namespace Brarovo.Front.Model
{
    /// <summary>An entity as it was when the suite asked for it; snapshots of one entity are equal by id.</summary>
    public abstract class Snapshot : RemoteObject
    {
        protected Snapshot(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }

        public override bool Equals(object obj)
        {
            return obj is Snapshot other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
