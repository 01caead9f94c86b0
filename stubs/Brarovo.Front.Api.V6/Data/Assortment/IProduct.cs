// Stand-in for the Front's plugin API contract, versions 6 and 7: a product of the menu.
namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        string Name { get; }
        decimal Price { get; }

        /// <summary>Null when the product is not taxed.</summary>
        decimal? TaxPercent { get; }

        /// <summary>The template of a compound product (a pizza of halves); null for other products.</summary>
        ICompoundItemTemplate Template { get; }
    }
}
