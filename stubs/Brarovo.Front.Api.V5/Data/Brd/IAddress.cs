// Stand-in for the Front's plugin API contract, version 5: addresses, cities, marketing sources and cancel causes of deliveries.
using System;

namespace Brarovo.Front.Api.V5.Data.Brd
{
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

    public interface ICity
    {
        string Name { get; }
    }

    /// <summary>Where a client heard of the restaurant; set on a delivery.</summary>
    public interface IMarketingSource
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IDeliveryCancelCause
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IEmail
    {
        string Value { get; }
    }
}
