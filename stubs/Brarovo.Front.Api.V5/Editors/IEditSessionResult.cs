// Stand-in for the Front's plugin API contract, version 5: what SubmitChanges created (delivery orders).
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public interface IEditSessionResult
    {
        IDeliveryOrder Get(INewDeliveryOrderStub stub);
    }

    public partial interface ISubmittedEntities : IEditSessionResult
    {
    }
}
