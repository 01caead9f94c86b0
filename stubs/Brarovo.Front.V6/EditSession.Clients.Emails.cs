// Front stand-in: an edit session of API version 6 creating a client with an email.
#if !V7
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewClientStub CreateClient(Guid id, string name, IEnumerable<PhoneDto> phones, string email, DateTime? birthday)
        {
            var stub = CreateClient(id, name, phones?.ToList(), (string)null, birthday);
            if (email != null)
                Add(user => restaurant.SetEmails(restaurant.Client(id), new[] { email }));
            return stub;
        }
    }
}
#endif
