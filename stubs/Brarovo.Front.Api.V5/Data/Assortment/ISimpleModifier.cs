// Stand-in for the Front's plugin API contract, version 5: a simple modifier (one product, outside any group) that a product can take.
namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface ISimpleModifier
    {
        IProduct Product { get; }

        /// <summary>The amount an item gets by default; 0 when the modifier is not added by default.</summary>
        int DefaultAmount { get; }

        int MaximumAmount { get; }
    }
}
