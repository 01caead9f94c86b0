// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (menu and price categories part).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IProduct GetProductById(Guid productId);

        IReadOnlyList<IProductSize> GetProductScaleSizes(IProductScale scale);

#if !V7
        IReadOnlyList<IGroupModifier> GetCommonGroupModifiersByCompoundItemTemplate(ICompoundItemTemplate template);
#endif

        IReadOnlyList<IPriceCategory> GetPriceCategories();
    }
}
