// Stand-in for the maker's testing framework (Brarovo.Framework.Testing): the reasons that [Ignore] attributes give.
namespace Brarovo.Framework.Testing
{
    public static class Reason
    {
        public const string DeliveryClientId = "The delivery client id is not checked yet.";
    }
}
