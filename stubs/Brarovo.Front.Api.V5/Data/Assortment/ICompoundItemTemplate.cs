// Stand-in for the Front's plugin API contract, version 5: the template of a compound product.
namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface ICompoundItemTemplate
    {
        IProductScale Scale { get; }
    }
}
