// Stand-in, not the project's own code: OperationsWithDiscountCards reads OperationsWithClients.ApiVersion, and
// src/OperationsWithClients.cs does not build yet. The suite's project compiles this file only while that fixture
// stays out of the build; the value is the one that fixture computes.
using System;
using System.Linq;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    internal static class OperationsWithClients
    {
        internal static readonly string ApiVersion = new String("V6".Where(Char.IsDigit).ToArray());
    }
}
