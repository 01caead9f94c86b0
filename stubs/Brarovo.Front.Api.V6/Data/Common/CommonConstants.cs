// Stand-in for the Front's plugin API contract, versions 6 and 7: limits shared by the API.
namespace Brarovo.Front.Api.Data.Common
{
    public static class CommonConstants
    {
        /// <summary>The longest guest name accepted; a longer one gives ArgumentOutOfRangeException.</summary>
        public const int MaxGuestNameLength = 50;
    }
}
