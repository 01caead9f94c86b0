// Stand-in for the Front's plugin API contract, versions 6 and 7: the credentials of a signed-in user.
namespace Brarovo.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }
}
