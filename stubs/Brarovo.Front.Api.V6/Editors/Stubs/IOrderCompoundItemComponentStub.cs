// Stand-in for the Front's plugin API contract, versions 6 and 7: a component of a compound item as an edit session accepts it.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface IOrderCompoundItemComponentStub
    {
    }
}
