// Stand-in for the Front's plugin API contract, versions 6 and 7: a client (guest of deliveries and banquets) with phones, e-mails and address.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Data.Brd
{
    /// <summary>A snapshot of a client at the moment it was read; snapshots of one client are equal by Id.</summary>
    public interface IClient : IClientStub
    {
        Guid Id { get; }
        string Name { get; }
        string Surname { get; }
        string CardNumber { get; }
        string Comment { get; }
        DateTime? BirthDate { get; }
        IReadOnlyList<IPhone> Phones { get; }
        IReadOnlyList<IEmail> Emails { get; }
    }

    public interface IPhone
    {
        string Value { get; }
        bool IsMain { get; }
    }

    public interface IEmail
    {
        string Value { get; }
    }

    /// <summary>An address of a client or of a delivery.</summary>
    public interface IAddress
    {
        IStreet Street { get; }
        IRegion Region { get; }
        string House { get; }
        string Building { get; }
        string Flat { get; }
        string Entrance { get; }
        string Floor { get; }
        string Doorphone { get; }
        string AdditionalInfo { get; }
        string Index { get; }
    }

    /// <summary>A delivery region (district) of a city.</summary>
    public interface IRegion
    {
        Guid Id { get; }
        string Name { get; }
    }

    /// <summary>Where a client heard of the restaurant; set on a delivery.</summary>
    public interface IMarketingSource
    {
        Guid Id { get; }
        string Name { get; }
    }
}
