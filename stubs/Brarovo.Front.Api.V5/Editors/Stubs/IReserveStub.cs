// Stand-in for the Front's plugin API contract, version 5: a reserve or banquet as an edit session accepts it,
// existing or new in the session.
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IReserveStub
    {
    }

    /// <summary>A reserve or banquet created in an edit session.</summary>
    public interface INewReserveStub : IReserveStub
    {
    }
}
