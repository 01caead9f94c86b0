// Front stand-in: the edit session of API version 6: a guest under the default name.
#if !V7
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewOrderGuestItemStub AddOrderGuest(IOrderStub orderStub)
        {
            return AddOrderGuest(null, orderStub);
        }
    }
}
#endif
