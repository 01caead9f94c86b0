// Stand-in for the Front's plugin API contract, version 5: a product line of a preliminary order, as the suites
// pass it in and read it back.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Assortment;

namespace Brarovo.Front.Api.V5.Data.PreliminaryOrders
{
    [Serializable]
    public class PreliminaryOrderItemProduct
    {
        // Kept as object and cast on the way out: a product arrives here as a remoting proxy inside a deserialized
        // line, and Mono dispatches interface calls on such a proxy only after a cast to that interface.
        private object dish;

        public IProduct Dish
        {
            get => (IProduct)dish;
            set => dish = value;
        }
        public decimal Amount { get; set; }
        public List<PreliminaryOrderItemModifier> Modifiers { get; set; } = new List<PreliminaryOrderItemModifier>();
    }
}
