// Front stand-in: the operation service of API version 5: compound templates, sizes, prices.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        private static CompoundTemplateEntity Template(ICompoundItemTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException(nameof(template));
            return (CompoundTemplateEntity)template;
        }

        public IReadOnlyList<IGroupModifier> GetSplittableGroupModifiersByCompoundItemTemplate(ICompoundItemTemplate template)
        {
            return Read(() => Template(template).GetGroupModifiers(true));
        }

        public IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiersByCompoundItemTemplate(ICompoundItemTemplate template)
        {
            return Read(() => Template(template).GetSimpleModifiers(false));
        }

        public IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiersByCompoundItemTemplate(ICompoundItemTemplate template)
        {
            return Read(() => Template(template).GetSimpleModifiers(true));
        }

        public IReadOnlyList<ITemplatedModifierParams> GetTemplatedModifiersParamsByProduct(IProduct product)
        {
            var productId = Id(product, nameof(product));
            return Read(() =>
            {
                var scheme = restaurant.Product(productId).Modifiers ?? new ModifierScheme();
                return scheme.SimpleModifiers.Concat(scheme.GroupModifiers.SelectMany(group => group.Children))
                    .Where(rule => rule.DefaultAmount > 0)
                    .Select(rule => new TemplatedModifierParamsEntity(restaurant, rule))
                    .ToList<ITemplatedModifierParams>();
            });
        }

        public decimal GetPrice(IProduct product, IProductSize size, IPriceCategory priceCategory, DateTime dateTime)
        {
            var productId = Id(product, nameof(product));
            return Read(() => restaurant.PriceOf(restaurant.Product(productId), size == null ? (Guid?)null : Id(size, nameof(size)),
                priceCategory == null ? (Guid?)null : Id(priceCategory, nameof(priceCategory))));
        }

        public IReadOnlyList<IProductSize> GetProductSizes()
        {
            return Read(() => restaurant.Sizes.Select(size => new SizeEntity(size)).ToList<IProductSize>());
        }

        public void ChangeOrderCookingItemSize(IProductSize size, IOrderCookingItem cookingItem, IOrder order, ICredentials credentials)
        {
            if (size == null)
                throw new ArgumentNullException(nameof(size));
            Change(credentials, user => restaurant.ChangeSize(user, Id(order, nameof(order)), Id(cookingItem, nameof(cookingItem)), Id(size, nameof(size))));
        }
    }
}
