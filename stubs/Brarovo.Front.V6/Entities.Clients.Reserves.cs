// Front stand-in: a client as API version 6 (or 7) returns it, with the members reserves and banquets read.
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
            Comment = client.Comment;
        }

        public string Name { get; }
        public string Surname { get; }
        public string Comment { get; }
    }
}
