// Front stand-in: an edit session's changes of clients in API version 6 (or 7), those that reserves and banquets need.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    /// <summary>A stub may stand for an entity that is not of an order: then it reads that entity back itself.</summary>
    internal sealed partial class Stub : INewClientStub, INewReserveStub
    {
        /// <summary>For a stub of an entity that is not of an order: reads it after the submit.</summary>
        public Func<Restaurant, Snapshot> Read { get; set; }
    }

    internal sealed partial class EditSession
    {
        public INewClientStub CreateClient(Guid id, string name, IReadOnlyList<PhoneDto> phones, string email, DateTime? birthday)
        {
            var copies = phones?.Select(phone => phone == null ? null : new ClientPhone { Value = phone.PhoneValue, IsMain = phone.IsMain }).ToList();
            var stub = new Stub(null, id) { Read = r => new ClientEntity(r.Client(id)) };
            return Add(stub, user => restaurant.CreateClient(user, id, name, copies, email, birthday));
        }

        public void ChangeClientSurname(string surname, IClientStub client)
        {
            Add(user => restaurant.ChangeClientSurname(user, Id(client, nameof(client)), surname));
        }

        public void ChangeClientComment(string comment, IClientStub client)
        {
            Add(user => restaurant.ChangeClientComment(user, Id(client, nameof(client)), comment));
        }
    }

    internal sealed partial class SubmittedEntities
    {
        public IClient Get(INewClientStub stub) => (IClient)Get((object)stub);
    }
}
