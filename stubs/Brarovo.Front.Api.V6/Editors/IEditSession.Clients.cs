// Stand-in for the Front's plugin API contract, versions 6 and 7: the client changes an edit session records.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>Null or empty removes the card number; a blank one is refused by SubmitChanges.</summary>
        void ChangeClientCardNumber(string cardNumber, IClientStub client);

        void ChangeClientBirthDate(DateTime? birthDate, IClientStub client);

        void ChangeClientEmails(IReadOnlyList<EmailDto> emails, IClientStub client);

        /// <summary>Replaces the client's addresses; <paramref name="defaultAddressIndex"/> is the index of the main one.</summary>
        void ChangeClientAddresses(IReadOnlyList<AddressDto> addresses, int defaultAddressIndex, IClientStub client);
    }
}
