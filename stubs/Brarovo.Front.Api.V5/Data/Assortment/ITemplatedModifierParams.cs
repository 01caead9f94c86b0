// Stand-in for the Front's plugin API contract, version 5: the amount a product's template sets for one of its modifiers.
namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface ITemplatedModifierParams
    {
        /// <summary>Null for a simple modifier.</summary>
        IProductGroup ProductGroup { get; }

        IProduct Product { get; }

        int DefaultAmount { get; }
    }
}
