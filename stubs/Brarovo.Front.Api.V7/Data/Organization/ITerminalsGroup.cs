// Stand-in for the Front's plugin API contract, version 7: a group of terminals and the sections it serves.
namespace Brarovo.Front.Api.Data.Organization
{
    public interface ITerminalsGroup
    {
    }
}
