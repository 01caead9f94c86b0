// Front stand-in: a client, with its phones and e-mails, as API version 6 (or 7) returns it.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class ClientEntity : Snapshot, IClient
    {
        public ClientEntity(Client client) : base(client.Id)
        {
            Name = client.Name;
            Surname = client.Surname;
            CardNumber = client.CardNumber;
            Comment = client.Comment;
            BirthDate = client.Birthday;
            Phones = client.Phones.Select(phone => new PhoneEntity(phone)).ToList<IPhone>();
            Emails = client.Emails.Select(email => new EmailEntity(email)).ToList<IEmail>();
        }

        public string Name { get; }
        public string Surname { get; }
        public string CardNumber { get; }
        public string Comment { get; }
        public DateTime? BirthDate { get; }
        public IReadOnlyList<IPhone> Phones { get; }
        public IReadOnlyList<IEmail> Emails { get; }
    }

    internal sealed class PhoneEntity : RemoteObject, IPhone
    {
        public PhoneEntity(ClientPhone phone)
        {
            Value = phone.Value;
            IsMain = phone.IsMain;
        }

        public string Value { get; }
        public bool IsMain { get; }
    }

    internal sealed class EmailEntity : RemoteObject, IEmail
    {
        public EmailEntity(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
