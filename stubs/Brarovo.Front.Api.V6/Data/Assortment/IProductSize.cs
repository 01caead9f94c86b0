// Stand-in for the Front's plugin API contract, versions 6 and 7: a size of a product scale.
namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IProductSize
    {
        string Name { get; }
    }
}
