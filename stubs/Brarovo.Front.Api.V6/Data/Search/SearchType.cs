// Stand-in for the Front's plugin API contract, versions 6 and 7: how a search matches its query; the member names differ between versions.
namespace Brarovo.Front.Api.Data.Search
{
    public enum SearchType
    {
#if V7
        Match,
        Start,
#else
        Exact,
        Fuzzy,
        StartsWith,
        Contains,
#endif
    }
}
