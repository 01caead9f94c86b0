// Stand-in for the Front's plugin API contract, versions 6 and 7: the fields of a client that a search looks in; the member names differ between versions.
using System;

namespace Brarovo.Front.Api.Data.Search
{
    [Flags]
    public enum ClientFields
    {
        Name = 1,
#if V7
        Card = 2,
        Phones = 4,
#else
        CardNumber = 2,
        Phone = 4,
#endif
        Address = 8,
        Comment = 16,
        All = Name | 2 | 4 | Address | Comment,
    }
}
