// Stand-in for the Front's plugin API contract, versions 6 and 7: the fields of a street that a search looks in.
using System;

namespace Brarovo.Front.Api.Data.Search
{
    [Flags]
    public enum StreetFields
    {
        Name = 1,
        ExternalId = 2,
    }
}
