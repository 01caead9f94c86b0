// Stand-in for the Front's plugin API contract, versions 6 and 7: a size of a product scale.
using System;

namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IProductSize
    {
        Guid Id { get; }

        string Name { get; }
    }
}
