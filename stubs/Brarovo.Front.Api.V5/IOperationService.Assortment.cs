// Stand-in for the Front's plugin API contract, version 5: the operation service (products, sizes, modifiers).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Assortment;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Finds deleted products too.</summary>
        IProduct GetProductById(Guid productId);

        IReadOnlyList<IProductSize> GetProductScaleSizes(IProductScale scale);

        IReadOnlyList<IGroupModifier> GetCommonGroupModifiersByCompoundItemTemplate(ICompoundItemTemplate template);
    }
}
