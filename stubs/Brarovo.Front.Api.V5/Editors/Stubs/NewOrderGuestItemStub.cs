// Stand-in for the Front's plugin API contract, version 5: a guest stub a plugin builds itself.
using System;

namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    /// <summary>A guest of an order named by position rather than by an entity or a stub of an edit session; the
    /// suite builds it only to pass it along with another argument that is refused first.</summary>
    [Serializable]
    public sealed class NewOrderGuestItemStub : INewOrderGuestItemStub
    {
        public NewOrderGuestItemStub(int orderIndex, int guestIndex)
        {
            OrderIndex = orderIndex;
            GuestIndex = guestIndex;
        }

        public int OrderIndex { get; }

        public int GuestIndex { get; }
    }
}
