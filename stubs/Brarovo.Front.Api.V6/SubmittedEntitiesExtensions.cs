// Stand-in for the Front's plugin API contract, versions 6 and 7: the typed lookup of what a submit created.
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api
{
    public static class SubmittedEntitiesExtensions
    {
        /// <summary>The client created for <paramref name="stub"/>, as <typeparamref name="T"/>.</summary>
        public static T Get<T>(this ISubmittedEntities entities, INewClientStub stub) where T : class, IClient
        {
            return (T)entities.Get(stub);
        }
    }
}
