// Stand-in for the Front's plugin API contract, versions 6 and 7: one product of a group modifier.
namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IChildModifier
    {
        IProduct Product { get; }

        /// <summary>The amount the Front adds by default.</summary>
        int DefaultAmount { get; }

        /// <summary>Above zero when the modifier is mandatory.</summary>
        int MinimumAmount { get; }

        int MaximumAmount { get; }
    }
}
