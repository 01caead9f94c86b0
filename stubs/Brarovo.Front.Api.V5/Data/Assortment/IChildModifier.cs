// Stand-in for the Front's plugin API contract, version 5: a modifier of a group modifier.
namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface IChildModifier
    {
        IProduct Product { get; }

        /// <summary>The amount an item gets by default; 0 when the modifier is not added by default.</summary>
        int DefaultAmount { get; }
    }
}
