// Stand-in for the Front's plugin API contract, version 5: a user (employee) of the restaurant.
using System;

namespace Brarovo.Front.Api.V5.Data.Security
{
    public interface IUser
    {
        Guid Id { get; }
        string Name { get; }
    }
}
