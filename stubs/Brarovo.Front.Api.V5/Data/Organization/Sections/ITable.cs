// Stand-in for the Front's plugin API contract, version 5: a table of a restaurant section.
namespace Brarovo.Front.Api.V5.Data.Organization.Sections
{
    public interface ITable
    {
        int Number { get; }
    }
}
