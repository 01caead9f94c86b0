// Front stand-in: the clients of the restaurant: created with a name, phones and a card number (the checks the Front
// makes on them), and given a surname and a comment. The rest of a client is in Restaurant.Clients.cs.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class Client
    {
        public Guid Id;
        public string Name;
        public string Surname;
        public string CardNumber;
        public string Comment;
        public DateTime? Birthday;
        public List<ClientPhone> Phones = new List<ClientPhone>();
        public List<string> Emails = new List<string>();
        public List<Address> Addresses = new List<Address>();
        public int DefaultAddressIndex;
    }

    [Serializable]
    public sealed class ClientPhone
    {
        public string Value;
        public bool IsMain;
    }

    public sealed partial class State
    {
        public Dictionary<Guid, Client> Clients = new Dictionary<Guid, Client>();
    }

    public sealed partial class Restaurant
    {
        public Client Client(Guid clientId)
        {
            return State.Clients.TryGetValue(clientId, out var client) ? client : throw new Fault(FaultKind.EntityNotFound, "No such client.");
        }

        /// <summary>A client needs a name, and a phone or a card number.</summary>
        public Client CreateClient(User user, Guid id, string name, IEnumerable<ClientPhone> phones, string cardNumber, DateTime? birthday)
        {
            CheckId(id, nameof(id));
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (name.Trim().Length == 0)
                throw new ArgumentOutOfRangeException(nameof(name), "A client's name is not blank.");
            Fault.Check(!State.Clients.ContainsKey(id), "A client with this id exists.");
            var client = new Client { Id = id, Name = name, Birthday = birthday };
            SetPhones(client, phones);
            State.Clients.Add(id, client);
            SetCardNumber(client, cardNumber);
            if (client.Phones.Count == 0 && client.CardNumber == null)
                throw new InvalidOperationException("A client has a phone or a card number.");
            return client;
        }

        public void ChangeClientSurname(User user, Guid clientId, string surname)
        {
            Client(clientId).Surname = surname;
        }

        public void ChangeClientComment(User user, Guid clientId, string comment)
        {
            Client(clientId).Comment = comment;
        }
    }
}
