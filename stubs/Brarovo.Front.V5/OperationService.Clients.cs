// Front stand-in: the operation service of API version 5, clients, discount types and price categories.
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Search;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {    
        public IReadOnlyList<IClient> SearchClients(string query, SearchType searchType, ClientFields fields)
        {
            var kind = Map.SearchKind(searchType);
            return Read(() => restaurant.SearchClients(query, kind, fields.HasFlag(ClientFields.Name), fields.HasFlag(ClientFields.Card),
                    fields.HasFlag(ClientFields.Phone), fields.HasFlag(ClientFields.Address), fields.HasFlag(ClientFields.Comment))
                .Select(client => new ClientEntity(client)).ToList<IClient>());
        }

        public IReadOnlyList<IStreet> GetActiveStreets()
        {
            return Read(() => restaurant.State.Streets.Where(street => !street.IsDeleted).Select(street => new StreetEntity(restaurant, street)).ToList<IStreet>());
        }

        public IReadOnlyList<IRegion> GetRegions()
        {
            return Read(() => restaurant.Regions.Select(region => new RegionEntity(region)).ToList<IRegion>());
        }
    }
}
