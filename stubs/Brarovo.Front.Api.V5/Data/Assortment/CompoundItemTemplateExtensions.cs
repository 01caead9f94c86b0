// Stand-in for the Front's plugin API contract, version 5: a compound product template's modifiers, read through the operation service.
using System.Collections.Generic;

namespace Brarovo.Front.Api.V5.Data.Assortment
{
    public static class CompoundItemTemplateExtensions
    {
        public static IReadOnlyList<IGroupModifier> GetCommonGroupModifiers(this ICompoundItemTemplate template, IOperationService operationService)
        {
            return operationService.GetCommonGroupModifiersByCompoundItemTemplate(template);
        }

        public static IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiers(this ICompoundItemTemplate template, IOperationService operationService)
        {
            return operationService.GetCommonSimpleModifiersByCompoundItemTemplate(template);
        }

        public static IReadOnlyList<IGroupModifier> GetSplittableGroupModifiers(this ICompoundItemTemplate template, IOperationService operationService)
        {
            return operationService.GetSplittableGroupModifiersByCompoundItemTemplate(template);
        }

        public static IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiers(this ICompoundItemTemplate template, IOperationService operationService)
        {
            return operationService.GetSplittableSimpleModifiersByCompoundItemTemplate(template);
        }
    }
}
