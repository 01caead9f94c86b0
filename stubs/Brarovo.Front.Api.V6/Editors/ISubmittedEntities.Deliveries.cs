// Stand-in for the Front's plugin API contract, versions 6 and 7: the delivery order that SubmitChanges created.
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface ISubmittedEntities
    {
        IDeliveryOrder Get(INewDeliveryOrderStub stub);
    }
}
