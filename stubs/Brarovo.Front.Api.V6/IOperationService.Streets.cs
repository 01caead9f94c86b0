// Stand-in for the Front's plugin API contract, versions 6 and 7: streets and cities.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Search;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        IReadOnlyList<ICity> GetCities();
        IReadOnlyList<IStreet> GetAllStreets();
        IReadOnlyList<IStreet> GetActiveStreets();
        IStreet CreateStreet(Guid id, string name, ICity city, ICredentials credentials);
#if V7
        IReadOnlyList<IStreet> SearchStreets(string query, SearchType searchType, StreetFields fields);
#else
        /// <summary>Active streets whose chosen fields match the query; with cities, only streets of those cities.</summary>
        IReadOnlyList<IStreet> SearchStreets(string query, SearchType searchType, StreetFields fields, IReadOnlyList<ICity> cities);
#endif
    }
}
