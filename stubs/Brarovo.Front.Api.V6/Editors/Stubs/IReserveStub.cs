// Stand-in for the Front's plugin API contract, versions 6 and 7: a reserve or banquet as an edit session accepts it,
// existing or new in the session.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface IReserveStub
    {
    }

    /// <summary>A reserve or banquet created in an edit session.</summary>
    public interface INewReserveStub : IReserveStub
    {
    }
}
