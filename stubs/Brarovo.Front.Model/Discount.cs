// Front stand-in: discounts: a discount type takes its percent off the order's full sum.
using System;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class DiscountType
    {
        public Guid Id;
        public string Name;
        /// <summary>The percent taken off (negative for an increase).</summary>
        public decimal Percent;
    }

    [Serializable]
    public sealed class AppliedDiscount
    {
        public Guid Id;
        public Guid DiscountTypeId;
        public decimal Percent;
    }
}
