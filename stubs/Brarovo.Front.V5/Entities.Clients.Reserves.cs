// Front stand-in: a client as API version 5 returns it, the members that reserves and banquets read.
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class ClientEntity : Snapshot, IClient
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
