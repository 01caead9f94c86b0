// Front stand-in: clients, their search and regions of API version 6 (or 7), mapped onto the restaurant.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Search;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IClient GetClientById(Guid clientId)
        {
            return Read(() => new ClientEntity(restaurant.Client(clientId)));
        }

        public IClient TryGetClientById(Guid clientId)
        {
            return Read(() =>
            {
                var client = restaurant.TryGetClient(clientId);
                return client == null ? null : new ClientEntity(client);
            });
        }

#if V7
        public IClient TryGetClientByPhone(ICredentials credentials, string phone)
        {
            User(credentials);
#else
        public IClient TryGetClientByPhone(string phone)
        {
#endif
            return Read(() =>
            {
                var client = restaurant.FindClientByPhone(phone);
                return client == null ? null : new ClientEntity(client);
            });
        }

#if V7
        public IReadOnlyList<IClient> SearchClients(ICredentials credentials, string query, SearchType searchType, ClientFields fields)
        {
            User(credentials);
            var kind = searchType == SearchType.Match ? SearchKind.Exact : SearchKind.StartsWith;
#else
        public IReadOnlyList<IClient> SearchClients(string query, SearchType searchType, ClientFields fields)
        {
            var kind = (SearchKind)Enum.Parse(typeof(SearchKind), searchType.ToString());
#endif
            return Read(() => restaurant.SearchClients(query, kind, fields.HasFlag(ClientFields.Name), fields.HasFlag((ClientFields)2),
                    fields.HasFlag((ClientFields)4), fields.HasFlag(ClientFields.Address), fields.HasFlag(ClientFields.Comment))
                .Select(client => new ClientEntity(client)).ToList<IClient>());
        }

        public IReadOnlyList<IRegion> GetRegions()
        {
            return Read(() => restaurant.Regions.Select(region => new RegionEntity(region)).ToList<IRegion>());
        }

    }
}
