// Stand-in for the Front's plugin API contract, versions 6 and 7: a street of the delivery area.
using System;

namespace Brarovo.Front.Api.Data.Brd
{
    public interface IStreet
    {
        Guid Id { get; }

        string Name { get; }
    }
}
