// Stand-in for the Front's plugin API contract, version 5: the operation service (edit sessions).
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IEditSession CreateEditSession();

        /// <summary>Checks the session's changes and applies all of them or none (argument, constraint and
        /// permission errors are thrown here); returns what was created.</summary>
        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession);
    }
}
