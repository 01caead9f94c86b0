// Stand-in for the Front's plugin API contract, versions 6 and 7: shortcuts for compound items and their templates.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Extensions
{
    public static class CompoundItemExtensions
    {
        /// <summary>Adds a modifier to a whole compound item; without <paramref name="guid"/> the modifier gets a new id.</summary>
        public static INewOrderModifierItemStub AddOrderModifierItem(this IEditSession editSession, IProduct product, IOrderStub order, IOrderCompoundItemStub orderCompoundItem,
            int amount = 1, IProductGroup productGroup = null, Guid? guid = null)
        {
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
            return editSession.AddOrderModifierItem(guid ?? Guid.NewGuid(), amount, product, productGroup, order, orderCompoundItem);
        }

        /// <summary>Adds a modifier to a component of a compound item; without <paramref name="guid"/> the modifier gets a new id.</summary>
        public static INewOrderModifierItemStub AddOrderModifierItem(this IEditSession editSession, IProduct product, IOrderStub order, IOrderCompoundItemComponentStub orderCompoundItemComponent,
            int amount = 1, IProductGroup productGroup = null, Guid? guid = null)
        {
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
            return editSession.AddOrderModifierItem(guid ?? Guid.NewGuid(), amount, product, productGroup, order, orderCompoundItemComponent);
        }

#if !V7
        public static IReadOnlyList<IGroupModifier> GetCommonGroupModifiers(this ICompoundItemTemplate template, IOperationService operationService)
        {
            return Service(operationService).GetCommonGroupModifiersByCompoundItemTemplate(template);
        }

        public static IReadOnlyList<IGroupModifier> GetSplittableGroupModifiers(this ICompoundItemTemplate template, IOperationService operationService)
        {
            return Service(operationService).GetSplittableGroupModifiersByCompoundItemTemplate(template);
        }

        public static IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiers(this ICompoundItemTemplate template, IOperationService operationService)
        {
            return Service(operationService).GetCommonSimpleModifiersByCompoundItemTemplate(template);
        }

        public static IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiers(this ICompoundItemTemplate template, IOperationService operationService)
        {
            return Service(operationService).GetSplittableSimpleModifiersByCompoundItemTemplate(template);
        }

        /// <summary>Adds a guest; a null <paramref name="anonymousName"/> lets the Front name it.</summary>
        public static INewOrderGuestItemStub AddOrderGuest(this IEditSession editSession, string anonymousName, IOrderStub order)
        {
            if (editSession == null)
                throw new ArgumentNullException(nameof(editSession));
            return editSession.AddOrderGuest(anonymousName, order);
        }

        private static IOperationService Service(IOperationService operationService)
        {
            return operationService ?? throw new ArgumentNullException(nameof(operationService));
        }
#endif
    }
}
