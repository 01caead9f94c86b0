// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (compound items, sizes, prices).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
#if !V7
        /// <summary>The group modifiers each component of a compound item takes on its own.</summary>
        IReadOnlyList<IGroupModifier> GetSplittableGroupModifiersByCompoundItemTemplate(ICompoundItemTemplate template);

        IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiersByCompoundItemTemplate(ICompoundItemTemplate template);

        IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiersByCompoundItemTemplate(ICompoundItemTemplate template);
#endif

        /// <summary>The price of a product: by the size where the product has size prices, else by the price category
        /// given (its own price when null), at the moment given.</summary>
        decimal GetPrice(IProduct product, IProductSize size, IPriceCategory priceCategory, DateTime dateTime);

        /// <summary>The default amounts a product's template sets for its modifiers, where they differ from the
        /// modifiers' own.</summary>
        IReadOnlyList<ITemplatedModifierParams> GetTemplatedModifiersParamsByProduct(IProduct product);

        /// <summary>Every size of every scale.</summary>
        IReadOnlyList<IProductSize> GetProductSizes();

        /// <summary>A null size gives ArgumentNullException, a size outside the product's scale (or a printed item)
        /// ConstraintViolationException. The price follows the size.</summary>
        void ChangeOrderCookingItemSize(IProductSize size, IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials);

        /// <summary>Deletes a modifier of a component of a compound item.</summary>
        void DeleteOrderModifierItem(IOrder order, IOrderCompoundItemComponent orderCompoundItemComponent, IOrderModifierItem orderModifierItem, ICredentials credentials);
    }
}
