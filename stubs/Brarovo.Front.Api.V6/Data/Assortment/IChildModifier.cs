// Stand-in for the Front's plugin API contract, versions 6 and 7: one product of a group modifier.
namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IChildModifier
    {
        IProduct Product { get; }
    }
}
