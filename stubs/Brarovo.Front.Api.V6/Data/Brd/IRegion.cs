// Stand-in for the Front's plugin API contract, versions 6 and 7: a delivery region.
using System;

namespace Brarovo.Front.Api.Data.Brd
{
    public interface IRegion
    {
        Guid Id { get; }
        string Name { get; }
    }
}
