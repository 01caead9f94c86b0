// Stand-in for the Front's plugin API contract, version 5: an edit session's changes of clients, those that reserves
// and banquets need.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        /// <summary>A client needs a name and a phone or a card number; each is checked by SubmitChanges. The suites pass
        /// the time of creation for <paramref name="birthday"/>.</summary>
        INewClientStub CreateClient(Guid id, string name, IReadOnlyList<PhoneDto> phones, string cardNumber, DateTime? birthday);

        void ChangeClientSurname(string surname, IClientStub client);

        void ChangeClientComment(string comment, IClientStub client);
    }
}
