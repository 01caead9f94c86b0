// Front stand-in: the seeded environment, continued: what the comments, modifiers and compound items fixtures expect.
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        private void SeedModifiers()
        {
            // The banquet hall (tables 101 and 102) takes no comments on items.
            Sections.Single(section => section.Name == "Банкетный зал").AllowsComments = false;
        }
    }
}
