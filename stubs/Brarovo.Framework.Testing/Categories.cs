// Stand-in for the maker's testing framework (Brarovo.Framework.Testing): test category names, read under five class names.
namespace Brarovo.Framework.Testing
{
    public class Categories
    {
        public const string EnvironmentSpecific = "EnvironmentSpecific";
        public const string Universal = "Universal";

        protected Categories()
        {
        }
    }

    public sealed class TestCategories : Categories
    {
    }

    public sealed class TestCategory : Categories
    {
    }

    public sealed class TestsCategory : Categories
    {
    }

    public sealed class TestCategoryNames : Categories
    {
    }
}
