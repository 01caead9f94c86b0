// Front stand-in: a broken rule of the restaurant. Each API version turns it into that version's own exception.
using System;

namespace Brarovo.Front.Model
{
    public enum FaultKind
    {
        Authentication,
    }

    public sealed class Fault : Exception
    {
        public Fault(FaultKind kind, string message) : base(message)
        {
            Kind = kind;
        }

        public FaultKind Kind { get; }
    }
}
