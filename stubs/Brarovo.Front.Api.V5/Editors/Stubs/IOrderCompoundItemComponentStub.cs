// Stand-in for the Front's plugin API contract, version 5: a component of a compound item in an edit session.
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface IOrderCompoundItemComponentStub
    {
    }
}
