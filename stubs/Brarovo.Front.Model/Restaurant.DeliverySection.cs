// Front stand-in: the section of the restaurant that delivery orders are served from.
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>The section that delivery orders (which stand at no table) are served from; in the seeded
        /// environment, the hall.</summary>
        public Section DeliverySection => Sections.First(section => section.Name == "Зал");
    }
}
