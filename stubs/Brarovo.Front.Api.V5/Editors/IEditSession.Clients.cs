// Stand-in for the Front's plugin API contract, version 5: the edit session (clients).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        /// <summary>Checked on submit: a null name gives ArgumentNullException, Guid.Empty ArgumentOutOfRangeException, a
        /// client with neither phone nor card number, a blank card number or both a price category and a discount type
        /// InvalidOperationException.</summary>
        INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, string cardNumber, DateTime birthday,
            IPriceCategory priceCategory, IDiscountType discountType);

        /// <summary>As the overload with price category and discount type, with neither.</summary>
        INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, string cardNumber, DateTime birthday);

        /// <summary>Replaces the client's addresses; checked on submit: a null address or Guid.Empty street
        /// ArgumentNullException or ArgumentOutOfRangeException, a default index off the list ArgumentOutOfRangeException.</summary>
        void ChangeClientAddresses(List<AddressDto> addresses, int defaultAddressIndex, IClientStub client);

        /// <summary>Null or empty removes the card number; checked on submit as CreateClient.</summary>
        void ChangeClientCardNumber(string cardNumber, IClientStub client, IPriceCategory priceCategory, IDiscountType discountType);
    }
}
