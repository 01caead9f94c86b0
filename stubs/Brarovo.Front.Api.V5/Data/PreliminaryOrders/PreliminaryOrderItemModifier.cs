// Stand-in for the Front's plugin API contract, version 5: a modifier of a preliminary order's product line.
using System;
using Brarovo.Front.Api.V5.Data.Assortment;

namespace Brarovo.Front.Api.V5.Data.PreliminaryOrders
{
    [Serializable]
    public class PreliminaryOrderItemModifier
    {
        // Kept as object and cast on the way out: a product arrives here as a remoting proxy inside a deserialized
        // line, and Mono dispatches interface calls on such a proxy only after a cast to that interface.
        private object dish;

        public IProduct Dish
        {
            get => (IProduct)dish;
            set => dish = value;
        }

        /// <summary>A whole number, not negative.</summary>
        public decimal Amount { get; set; }

        /// <summary>Chosen from a group modifier, not a modifier of its own.</summary>
        public bool IsChildModifier { get; set; }
    }
}
