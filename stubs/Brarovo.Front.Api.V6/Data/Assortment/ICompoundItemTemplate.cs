// Stand-in for the Front's plugin API contract, versions 6 and 7: the template a compound product is built by.
#if V7
using System.Collections.Generic;
#endif

namespace Brarovo.Front.Api.Data.Assortment
{
    public interface ICompoundItemTemplate
    {
        IProductScale Scale { get; }
#if V7

        /// <summary>The group modifiers common to both components, as priced in the given price category.</summary>
        IReadOnlyList<IGroupModifier> GetCommonGroupModifiers(IPriceCategory priceCategory);

        /// <summary>The group modifiers each component takes on its own.</summary>
        IReadOnlyList<IGroupModifier> GetSplittableGroupModifiers(IPriceCategory priceCategory);

        IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiers(IPriceCategory priceCategory);

        IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiers(IPriceCategory priceCategory);
#endif
    }
}
