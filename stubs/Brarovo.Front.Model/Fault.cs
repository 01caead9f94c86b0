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
        PaymentTypeConfiguration,
        PaymentActionFailed,
        CannotCancelNotNewDelivery,
    }

    public sealed class Fault : Exception
    {
        public Fault(FaultKind kind, string message) : base(message)
        {
            Kind = kind;
        }

        public FaultKind Kind { get; }

        /// <summary>For a refused permission: the right that is missing, if it is one of the named rights.</summary>
        public Right? Right { get; set; }

        public static void Check(bool condition, string message)
        {
            if (!condition)
                throw new Fault(FaultKind.ConstraintViolation, message);
        }
    }
}
