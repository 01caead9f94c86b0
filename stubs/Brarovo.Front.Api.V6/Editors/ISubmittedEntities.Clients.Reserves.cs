// Stand-in for the Front's plugin API contract, versions 6 and 7: the client that SubmitChanges created.
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface ISubmittedEntities
    {
        IClient Get(INewClientStub stub);
    }
}
