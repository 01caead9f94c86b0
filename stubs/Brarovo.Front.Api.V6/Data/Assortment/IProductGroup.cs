// Stand-in for the Front's plugin API contract, versions 6 and 7: a group of products.
namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IProductGroup
    {
        string Name { get; }
    }
}
