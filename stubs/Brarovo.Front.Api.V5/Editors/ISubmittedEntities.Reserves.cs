// Stand-in for the Front's plugin API contract, version 5: the reserves, banquets and clients that SubmitChanges created.
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface ISubmittedEntities
    {
        IReserve Get(INewReserveStub stub);
        IClient Get(INewClientStub stub);
    }
}
