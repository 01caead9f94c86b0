// Stand-in for the Front's plugin API contract, versions 6 and 7: a user (employee) of the restaurant.
using System;

namespace Brarovo.Front.Api.Data.Organization
{
    public interface IUser
    {
        Guid Id { get; }
        string Name { get; }
    }
}
