// Stand-in for the Front's plugin API contract, version 5: the operation service (compound templates, sizes, prices).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IReadOnlyList<IGroupModifier> GetSplittableGroupModifiersByCompoundItemTemplate(ICompoundItemTemplate template);

        IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiersByCompoundItemTemplate(ICompoundItemTemplate template);

        IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiersByCompoundItemTemplate(ICompoundItemTemplate template);

        /// <summary>The modifiers that the product's template adds by default, with their amounts.</summary>
        IReadOnlyList<ITemplatedModifierParams> GetTemplatedModifiersParamsByProduct(IProduct product);

        /// <summary>The product's price at the size (by the price category when given, else its own).</summary>
        decimal GetPrice(IProduct product, IProductSize size, IPriceCategory priceCategory, DateTime dateTime);

        /// <summary>The sizes of every scale.</summary>
        IReadOnlyList<IProductSize> GetProductSizes();

        /// <summary>A null size gives ArgumentNullException; a size not of the product's scale or a printed item
        /// ConstraintViolationException.</summary>
        void ChangeOrderCookingItemSize(IProductSize size, IOrderCookingItem cookingItem, IOrder order, ICredentials credentials);
    }
}
