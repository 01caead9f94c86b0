// Stand-in for the Front's plugin API contract, version 5: the operation service (clients, discount types, price categories).
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Search;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Clients for whom every word of the query matches a word of the chosen fields (see SearchType);
        /// a null query gives ArgumentNullException.</summary>
        IReadOnlyList<IClient> SearchClients(string query, SearchType searchType, ClientFields fields);

        IReadOnlyList<IStreet> GetActiveStreets();

        IReadOnlyList<IRegion> GetRegions();
    }
}
