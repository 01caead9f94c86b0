// Stand-in for the Front's plugin API contract, version 6: an edit session (a guest under the default name).
#if !V7
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>Adds a guest named by the Front ("Гость N").</summary>
        INewOrderGuestItemStub AddOrderGuest(IOrderStub orderStub);
    }
}
#endif
