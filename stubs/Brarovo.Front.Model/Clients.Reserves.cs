// Front stand-in: the clients of the restaurant, as far as reserves and banquets need them (a client is created with
// a name and phones, and gets a surname and a comment). Kept minimal: the clients fixtures add the rest.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class ClientPhone
    {
        public string Value;
        public bool IsMain;
    }

    [Serializable]
    public sealed class Client
    {
        public Guid Id;
        public string Name;
        public string Surname;
        public string Comment;
        public string Email;
        public DateTime? Birthday;
        public List<ClientPhone> Phones = new List<ClientPhone>();
        public Address Address;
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

        public Client CreateClient(User user, Guid id, string name, IEnumerable<ClientPhone> phones, string email, DateTime? birthday)
        {
            CheckId(id, nameof(id));
            Fault.Check(!State.Clients.ContainsKey(id), "A client with this id exists.");
            var client = new Client { Id = id, Name = name, Email = email, Birthday = birthday };
            if (phones != null)
                client.Phones.AddRange(phones);
            State.Clients.Add(id, client);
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
