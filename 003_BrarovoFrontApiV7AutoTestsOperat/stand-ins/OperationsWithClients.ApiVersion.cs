// Stand-in, not the project's own code: OperationsWithDiscountCards reads OperationsWithClients.ApiVersion, and
// src/OperationsWithClients.cs does not build yet. The suite's project compiles this file only while that fixture
// stays out of the build. V7's OperationsWithDiscountCards uses the value in `const` declarations, so here it is a
// constant; src/OperationsWithClients.cs declares it `static readonly` (the same "7"), so the two first-commit files
// cannot build together in one assembly as they stand.
namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    internal static class OperationsWithClients
    {
        internal const string ApiVersion = "7";
    }
}
