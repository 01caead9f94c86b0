// Stand-in for the Front's plugin API contract, versions 6 and 7: clients, their search and regions.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Search;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>EntityNotFoundException when there is no such client.</summary>
        IClient GetClientById(Guid clientId);

        /// <summary>Null when there is no such client (Guid.Empty included).</summary>
        IClient TryGetClientById(Guid clientId);

#if V7
        /// <summary>The client one of whose phones is this number, written in any usual way (+7 or 8, brackets,
        /// dashes, spaces); null for no such client or a value that is no phone number.</summary>
        IClient TryGetClientByPhone(ICredentials credentials, string phone);

        /// <summary>Clients every word of whose query matches a word of the chosen fields.</summary>
        IReadOnlyList<IClient> SearchClients(ICredentials credentials, string query, SearchType searchType, ClientFields fields);
#else
        /// <summary>The client one of whose phones is this number, written in any usual way (+7 or 8, brackets,
        /// dashes, spaces); null for no such client or a value that is no phone number.</summary>
        IClient TryGetClientByPhone(string phone);

        /// <summary>Clients every word of whose query matches a word of the chosen fields.</summary>
        IReadOnlyList<IClient> SearchClients(string query, SearchType searchType, ClientFields fields);
#endif

        IReadOnlyList<IRegion> GetRegions();
    }
}
