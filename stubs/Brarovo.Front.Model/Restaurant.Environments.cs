// Front stand-in: where the environment that one suite was written against differs from the others'.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    /// <summary>The environment a suite expects: V6 and V7 share one (Common); V5's differs in the points below.</summary>
    public enum SuiteEnvironment
    {
        Common,
        V5,
    }

    public sealed partial class Restaurant
    {
        /// <summary>The card discount of V5's environment: 5%, by card.</summary>
        public static readonly Guid CardDiscountFiveId = new Guid("5B0E3F7C-2D6A-4C41-9E58-0A7D3C5F1B05");

        /// <summary>In V5's environment the autotest cards 3454 and 4*47?6 carry the 5% card discount; in V6's and V7's
        /// they carry 50% (DiscountFifty). Same card ids and numbers, so the difference is kept here, not in the cards.</summary>
        private static readonly Dictionary<Guid, Guid> V5CardDiscountTypeIds = new Dictionary<Guid, Guid>
        {
            { new Guid("A1030BAA-32A7-4594-A47C-97499727F01D"), CardDiscountFiveId },
            { new Guid("5D823F7F-E20C-4288-A1AB-186B18668352"), CardDiscountFiveId },
        };

        /// <summary>Seeded after every other discount type, so that "the first active card discount" stays the same.</summary>
        private void SeedEnvironments()
        {
            Discount(CardDiscountFiveId.ToString(), "Скидка 5% по карте", 5).CanApplyByCard = true;
        }

        /// <summary>The discount type that the card carries in <paramref name="environment"/>.</summary>
        public Guid? CardDiscountTypeId(DiscountCard card, SuiteEnvironment environment)
        {
            if (environment == SuiteEnvironment.V5 && V5CardDiscountTypeIds.TryGetValue(card.Id, out var typeId))
                return typeId;
            return card.DiscountTypeId;
        }
    }
}
