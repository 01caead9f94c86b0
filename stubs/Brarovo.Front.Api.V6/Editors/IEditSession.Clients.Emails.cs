// Stand-in for the Front's plugin API contract, version 6: a client created with an email instead of a card number.
#if !V7
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>A client with an email (null for none) and no card number, in the named form the compound items suite
        /// uses; it needs a phone. A call without names reaches the form with a card number.</summary>
        INewClientStub CreateClient(Guid id, string name, IEnumerable<PhoneDto> phones, string email, DateTime? birthday);
    }
}
#endif
