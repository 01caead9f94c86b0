// Stand-in for the Front's plugin API contract, version 5: the operation service (messages a plugin shows on the
// Front's screen).
using System;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Shows an error message for the screen's default time. A null message or sender gives
        /// ArgumentNullException.</summary>
        void AddErrorMessage(string message, string sender);

        /// <summary>Shows an error message for <paramref name="displayTime"/>; a negative time gives
        /// ArgumentOutOfRangeException.</summary>
        void AddErrorMessage(string message, string sender, TimeSpan displayTime);

        void AddWarningMessage(string message, string sender);

        void AddWarningMessage(string message, string sender, TimeSpan displayTime);

        void AddNotificationMessage(string message, string sender);

        void AddNotificationMessage(string message, string sender, TimeSpan displayTime);
    }
}
