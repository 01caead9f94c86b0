// Stand-in for the Front's plugin API contract, version 5: the operation service (authentication part).
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Signs a user in by PIN: null gives ArgumentNullException, a PIN that is not all digits
        /// ArgumentException, an unknown one AuthenticationException.</summary>
        ICredentials AuthenticateByPin(string pin);
    }
}
