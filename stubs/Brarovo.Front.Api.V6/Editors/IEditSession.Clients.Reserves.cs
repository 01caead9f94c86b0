// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session's changes of clients, those that
// reserves and banquets need.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>The suites pass null for <paramref name="email"/> (or a card number there).</summary>
        INewClientStub CreateClient(Guid id, string name, IReadOnlyList<PhoneDto> phones, string email, DateTime? birthday);

        void ChangeClientSurname(string surname, IClientStub client);

        void ChangeClientComment(string comment, IClientStub client);
    }
}
