// Stand-in for the Front's plugin API contract, versions 6 and 7: a reserve or banquet of a client.
namespace Brarovo.Front.Api.Data.Brd
{
    public interface IReserve
    {
    }
}
