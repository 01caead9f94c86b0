// Stand-in for the Front's plugin API contract, versions 6 and 7: a scale of sizes for products.
namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IProductScale
    {
        /// <summary>The size an item of the scale takes when none is chosen.</summary>
        IProductSize DefaultSize { get; }
    }
}
