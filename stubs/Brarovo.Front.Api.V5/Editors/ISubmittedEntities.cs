// Stand-in for the Front's plugin API contract, version 5: what SubmitChanges created.
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    /// <summary>
    /// Maps each stub of the submitted session to the entity it became, as it was right after the submit.
    /// One non-generic Get per kind of stub, since the calls cross .NET Remoting.
    /// </summary>
    public partial interface ISubmittedEntities
    {
        IOrder Get(INewOrderStub stub);
        IOrderGuestItem Get(INewOrderGuestItemStub stub);
        IOrderProductItem Get(INewOrderProductItemStub stub);
        IOrderModifierItem Get(INewOrderModifierItemStub stub);
        IOrderCompoundItem Get(INewOrderCompoundItemStub stub);
        IOrderCompoundItemComponent Get(INewOrderCompoundItemComponentStub stub);
    }
}
