// Stand-in for the Front's plugin API contract, version 5: a size of a product scale.
namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface IProductSize
    {
        string Name { get; }
    }
}
