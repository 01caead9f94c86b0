// Stand-in for the Front's plugin API contract, versions 6 and 7: a reserve of tables, or a banquet (a reserve with an order).
namespace Brarovo.Front.Api.Data.Brd
{
    public interface IReserve
    {
    }
}
