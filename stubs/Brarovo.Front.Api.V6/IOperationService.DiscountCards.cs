// Stand-in for the Front's plugin API contract, versions 6 and 7: the operation service (discount types and cards part).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>Every discount and increase type of the settings, deleted and switched-off ones included.</summary>
        IReadOnlyList<IDiscountType> GetDiscountTypes();

        /// <summary>A card with exactly one of a price category and a discount type: a null number or owner gives
        /// ArgumentNullException, neither or both of the two InvalidOperationException.</summary>
        IDiscountCard CreateDiscountCard(string cardNumber, string ownerName, IPriceCategory priceCategory, IDiscountType discountType);

#if V7
        /// <summary>Changes the owner and what the card carries; the number stays.</summary>
        IDiscountCard UpdateDiscountCard(Guid discountCardId, string ownerName, IPriceCategory priceCategory, IDiscountType discountType);
#else
        IDiscountCard UpdateDiscountCard(Guid discountCardId, string cardNumber, string ownerName, IPriceCategory priceCategory, IDiscountType discountType);
#endif

        /// <summary>The card whose number is exactly <paramref name="cardNumber"/>, or null.</summary>
        IDiscountCard SearchDiscountCardByNumber(string cardNumber);
    }
}
