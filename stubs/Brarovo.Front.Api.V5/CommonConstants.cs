// Stand-in for the Front's plugin API contract, version 5: limits that callers check against.
namespace Brarovo.Front.Api.V5
{
    public static class CommonConstants
    {
        /// <summary>The longest guest name that is accepted; longer, empty or blank names are refused.</summary>
        public const int MaxGuestNameLength = 50;
    }
}
