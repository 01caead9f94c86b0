// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session's changes of clients, the first ones
// (reserves and banquets need them too).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>A client needs a name and a phone or a card number; each is checked by SubmitChanges. The suites pass
        /// the time of creation for <paramref name="birthday"/>; a later ChangeClientBirthDate sets the real one.</summary>
        INewClientStub CreateClient(Guid id, string name, IReadOnlyList<PhoneDto> phones, string cardNumber, DateTime? birthday);

        void ChangeClientSurname(string surname, IClientStub client);

        void ChangeClientComment(string comment, IClientStub client);
    }
}
