// Stand-in for the Front's plugin API contract, versions 6 and 7: a modifier a product takes on its own (not from a group).
namespace Brarovo.Front.Api.Data.Assortment
{
    public interface ISimpleModifier
    {
        IProduct Product { get; }

        /// <summary>The amount the Front adds by default.</summary>
        int DefaultAmount { get; }

        /// <summary>Above zero when the modifier is mandatory.</summary>
        int MinimumAmount { get; }

        int MaximumAmount { get; }
    }
}
