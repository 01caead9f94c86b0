// Stand-in for the Front's plugin API contract, versions 6 and 7: a component of a compound item added in an edit session.
namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface INewOrderCompoundItemComponentStub : IOrderCompoundItemComponentStub
    {
    }
}
