// Stand-in for the Front's plugin API contract, versions 6 and 7: a guest of an order.
using System;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IOrderGuestItem : IOrderGuestItemStub
    {
        Guid Id { get; }
        string Name { get; }
    }
}
