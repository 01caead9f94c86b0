// Stand-in for the Front's plugin API contract, version 5: what SubmitChanges created (clients).
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface ISubmittedEntities
    {
        IClient Get(INewClientStub stub);
    }
}
