// Stand-in for the Front's plugin API contract, version 5: a compound item component that an edit session adds.
namespace Brarovo.Front.Api.V5.Editors.Stubs
{
    public interface INewOrderCompoundItemComponentStub : IOrderCompoundItemComponentStub
    {
    }
}
