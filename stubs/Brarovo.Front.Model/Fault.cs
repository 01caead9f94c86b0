// Front stand-in: a broken rule of the restaurant. Each API version turns it into that version's own exception.
using System;

namespace Brarovo.Front.Model
{
    public enum FaultKind
    {
        Authentication,
        ConstraintViolation,
        PermissionDenied,
        EntityNotFound,
        EntityUsing,
        CannotAddInactiveProduct,
        CannotCancelNotNewDelivery,
    }

    public sealed class Fault : Exception
    {
        public Fault(FaultKind kind, string message) : base(message)
        {
            Kind = kind;
        }

        public FaultKind Kind { get; }

        public static void Check(bool condition, string message)
        {
            if (!condition)
                throw new Fault(FaultKind.ConstraintViolation, message);
        }
    }
}
