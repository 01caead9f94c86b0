// Stand-in for the Front's plugin API contract, version 5: a size of a product scale.
using System;

namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface IProductSize
    {
        Guid Id { get; }
        string Name { get; }
    }
}
