// Stand-in for the Front's plugin API contract, versions 6 and 7: what SubmitChanges created.
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    /// <summary>
    /// Maps each stub an edit session returned to the entity SubmitChanges created for it. One non-generic
    /// overload per stub type, since the calls cross .NET Remoting.
    /// </summary>
    public partial interface ISubmittedEntities
    {
        IOrder Get(INewOrderStub stub);

        IOrderGuestItem Get(INewOrderGuestItemStub stub);

        IOrderProductItem Get(INewOrderProductItemStub stub);

        IOrderModifierItem Get(INewOrderModifierItemStub stub);

        IOrderCompoundItemComponent Get(INewOrderCompoundItemComponentStub stub);

        IOrderCompoundItem Get(INewOrderCompoundItemStub stub);
    }
}
