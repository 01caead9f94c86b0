// Stand-in for the Front's plugin API contract, version 5: a scale of product sizes.
namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface IProductScale
    {
        /// <summary>Null for a scale without a default size.</summary>
        IProductSize DefaultSize { get; }
    }
}
