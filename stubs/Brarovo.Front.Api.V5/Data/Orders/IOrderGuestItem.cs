// Stand-in for the Front's plugin API contract, version 5: a guest of an order.
using System;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Orders
{
    public interface IOrderGuestItem : IOrderGuestItemStub
    {
        Guid Id { get; }
        string Name { get; }
    }
}
