// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (authentication part).
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Signs a user in by PIN: null gives ArgumentNullException, a PIN that is not all digits
        /// ArgumentException, an unknown one AuthenticationException.</summary>
        ICredentials AuthenticateByPin(string pin);
    }
}
