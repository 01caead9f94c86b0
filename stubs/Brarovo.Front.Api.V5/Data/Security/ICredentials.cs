// Stand-in for the Front's plugin API contract, version 5: the credentials of a signed-in user.
namespace Brarovo.Front.Api.V5.Data.Security
{
    public interface ICredentials
    {
    }
}
