// Stand-in for the Front's plugin API contract, version 5: a product of the menu (dish, goods, service, modifier).
namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface IProduct
    {
        string Name { get; }
        decimal Price { get; }

        /// <summary>Null when the product carries no tax.</summary>
        decimal? TaxPercent { get; }

        /// <summary>The template of a compound product.</summary>
        ICompoundItemTemplate Template { get; }
    }
}
