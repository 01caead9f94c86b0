// Stand-in for the Front's plugin API contract, versions 6 and 7: a reference to a printer of the Front.
namespace Brarovo.Front.Api.Data.Print
{
    /// <summary>What a printer lookup returns and <c>Print</c> takes; the suites read nothing from it.</summary>
    public interface IPrinterRef
    {
    }
}
