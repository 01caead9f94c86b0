// Front stand-in: a client's card given with what it grants (version 5 sets a price category or a discount type
// with the card number): a card grants one of them, not both.
using System;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public void CheckClientCardGrants(Guid? priceCategoryId, Guid? discountTypeId)
        {
            if (priceCategoryId != null && discountTypeId != null)
                throw new InvalidOperationException("A client's card grants a price category or a discount type, not both.");
        }
    }
}
