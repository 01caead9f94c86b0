// Stand-in for the Front's plugin API contract, version 5: streets and regions of delivery addresses.
using System;

namespace Brarovo.Front.Api.V5.Data.Brd
{
    public interface IStreet
    {
        Guid Id { get; }
        string Name { get; }
        ICity City { get; }
    }

    /// <summary>A delivery region (district) of a city.</summary>
    public interface IRegion
    {
        Guid Id { get; }
        string Name { get; }
    }
}
