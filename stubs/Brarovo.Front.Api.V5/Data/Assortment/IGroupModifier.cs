// Stand-in for the Front's plugin API contract, version 5: a group modifier (a product group whose products can be chosen as modifiers).
using System.Collections.Generic;

namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public interface IGroupModifier
    {
        IProductGroup ProductGroup { get; }
        IReadOnlyList<IChildModifier> Items { get; }
    }
}
