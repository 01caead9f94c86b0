// Stand-in for the Front's plugin API contract, version 5: a client of the restaurant (delivery clients).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Data.Brd
{
    /// <summary>A snapshot of a client at the moment it was read; snapshots of one client are equal by Id.</summary>
    public partial interface IClient : IClientStub
    {
        string CardNumber { get; }
        IReadOnlyList<IPhone> Phones { get; }
        DateTime? BirthDate { get; }
        IReadOnlyList<IEmail> Emails { get; }
    }

    public interface IPhone
    {
        string Value { get; }
        bool IsMain { get; }
    }
}
