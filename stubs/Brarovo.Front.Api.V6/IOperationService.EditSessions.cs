// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (edit sessions part).
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IEditSession CreateEditSession();

        /// <summary>Checks and applies all changes of the session or none, and returns what it created.</summary>
        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession);
    }
}
