// Stand-in for the Front's plugin API contract, version 5: a group of products.
namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface IProductGroup
    {
        string Name { get; }
    }
}
