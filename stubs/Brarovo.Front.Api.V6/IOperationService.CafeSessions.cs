// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (cafe and personal sessions part).
#if V7
using Brarovo.Front.Api.Data.Security;
#endif

namespace Brarovo.Front.Api
{
    /// <remarks>
    /// The cafe session is the restaurant's shift; a personal session is a user's own shift. OpenCafeSession and
    /// CloseCafeSession (in the payments part) need the right to do so (PermissionDeniedException), a personal
    /// session of the user (ConstraintViolationException) and a cafe session in the other state
    /// (ConstraintViolationException).
    /// </remarks>
    public partial interface IOperationService
    {
        bool IsAllCafeSessionsOpen();

#if V7
        /// <summary>Opens the user's personal session. The suites always pass null for the two other arguments;
        /// what they carry is not shown.</summary>
        void OpenPersonalSession(ICredentials credentials, string value, string otherValue);

        /// <summary>Closes the user's personal session. The suites always pass null for <paramref name="value"/>.</summary>
        void ClosePersonalSession(ICredentials credentials, string value);
#endif
    }
}
