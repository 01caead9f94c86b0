// Stand-in for the Front's plugin API contract, versions 6 and 7: a table of a restaurant section.
namespace Brarovo.Front.Api.Data.Organization.Sections
{
    public interface ITable
    {
        int Number { get; }
    }
}
