// Stand-in for the Front's plugin API contract, version 5: how a search matches the words of a query.
namespace Brarovo.Front.Api.V5.Data.Search
{
    public enum SearchType
    {
        /// <summary>Every word of the query begins a word of the chosen fields.</summary>
        Exact,
        /// <summary>Every word of the query equals a word of the chosen fields.</summary>
        Inexact,
    }
}
