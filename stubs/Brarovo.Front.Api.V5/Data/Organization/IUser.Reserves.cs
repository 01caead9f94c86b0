// Stand-in for the Front's plugin API contract, version 5: a user of the Front (who starts a banquet).
using System;

namespace Brarovo.Front.Api.V5.Data.Organization
{
    public partial interface IUser
    {
        Guid Id { get; }
        string Name { get; }
    }
}
