// Front stand-in: the operation service of API version 6 (or 7): compound items, sizes and prices.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
#if !V7
        public IReadOnlyList<IGroupModifier> GetSplittableGroupModifiersByCompoundItemTemplate(ICompoundItemTemplate template)
        {
            return Template(template).GetSplittableGroupModifiers(null);
        }

        public IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiersByCompoundItemTemplate(ICompoundItemTemplate template)
        {
            return Template(template).GetCommonSimpleModifiers(null);
        }

        public IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiersByCompoundItemTemplate(ICompoundItemTemplate template)
        {
            return Template(template).GetSplittableSimpleModifiers(null);
        }

        private static CompoundTemplateEntity Template(ICompoundItemTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException(nameof(template));
            return (CompoundTemplateEntity)template;
        }
#endif

        public decimal GetPrice(IProduct product, IProductSize size, IPriceCategory priceCategory, DateTime dateTime)
        {
            var productId = Id(product, nameof(product));
            return Read(() => restaurant.PriceOf(restaurant.Product(productId), size == null ? (Guid?)null : Id(size, nameof(size)),
                priceCategory == null ? (Guid?)null : Id(priceCategory, nameof(priceCategory))));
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

        public IReadOnlyList<IProductSize> GetProductSizes()
        {
            return Read(() => restaurant.Sizes.Select(size => new SizeEntity(size)).ToList<IProductSize>());
        }

        public void ChangeOrderCookingItemSize(IProductSize size, IOrderCookingItem orderCookingItem, IOrder order, ICredentials credentials)
        {
            if (size == null)
                throw new ArgumentNullException(nameof(size));
            Change(credentials, user => restaurant.ChangeSize(user, Id(order, nameof(order)), Id(orderCookingItem, nameof(orderCookingItem)), Id(size, nameof(size))));
        }

        public void DeleteOrderModifierItem(IOrder order, IOrderCompoundItemComponent orderCompoundItemComponent, IOrderModifierItem orderModifierItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteModifier(user, Id(order, nameof(order)), ItemOf(orderCompoundItemComponent),
                Id(orderModifierItem, nameof(orderModifierItem))));
        }
    }
}
