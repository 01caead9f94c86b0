// Stand-in for the Front's plugin API contract, version 5: the edit session (compound items).
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        INewOrderCompoundItemStub AddOrderCompoundItem(IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize productSize);

        INewOrderCompoundItemComponentStub AddPrimaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem);

        INewOrderCompoundItemComponentStub AddSecondaryComponent(IProduct product, IOrderStub order, IOrderCompoundItemStub compoundItem);
    }
}
