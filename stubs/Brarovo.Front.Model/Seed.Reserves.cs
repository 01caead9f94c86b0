// Front stand-in: what the environment holds for reserves and banquets: the manager may make and start banquets.
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        private void SeedReserves()
        {
            Users.First(user => user.Pin == "444").Rights.Add(Right.Banquets);
        }
    }
}
