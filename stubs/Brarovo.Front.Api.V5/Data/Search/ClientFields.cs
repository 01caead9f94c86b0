// Stand-in for the Front's plugin API contract, version 5: the fields of a client that a search looks in.
using System;

namespace Brarovo.Front.Api.V5.Data.Search
{
    [Flags]
    public enum ClientFields
    {
        Name = 1,
        Card = 2,
        Phone = 4,
        Address = 8,
        Comment = 16,
        All = Name | Card | Phone | Address | Comment,
    }
}
