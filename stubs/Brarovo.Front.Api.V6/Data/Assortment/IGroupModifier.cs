// Stand-in for the Front's plugin API contract, versions 6 and 7: a group modifier: a product group whose products may be added as modifiers.
using System.Collections.Generic;

namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IGroupModifier
    {
        IProductGroup ProductGroup { get; }
        IReadOnlyList<IChildModifier> Items { get; }
    }
}
