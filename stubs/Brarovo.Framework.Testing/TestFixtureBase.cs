// Stand-in for the maker's testing framework (Brarovo.Framework.Testing): the base class of every fixture.
using NUnit.Framework;

namespace Brarovo.Framework.Testing
{
    public abstract class TestFixtureBase
    {
        [SetUp]
        public void RunSetUp()
        {
            SetUp();
        }

        /// <summary>Runs before each test of the fixture.</summary>
        protected virtual void SetUp()
        {
        }
    }
}
