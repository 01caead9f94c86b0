// Stand-in for the Front's plugin API contract, version 5: a product item of an order.
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public partial interface IOrderProductItem : IOrderRootItem, IOrderCookingItem, IOrderProductItemStub
    {
        decimal Amount { get; }
        IProduct Product { get; }

        /// <summary>Price times amount, exactly.</summary>
        decimal Cost { get; }

        /// <summary>Null when the product carries no tax; an order type may replace a non-null percent with its own.</summary>
        decimal? TaxPercent { get; }
    }
}
