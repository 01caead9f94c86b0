// Front stand-in: the environment the suites expect, with the ids, names and PINs of EnvironmentSpecificValues.
using System;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        private void Seed()
        {
            Users.Add(new User(new Guid("5cbc877b-f382-4a07-8913-099a62e35faf"), "7 Админ", "777"));
            Users.Add(new User(new Guid("d1629df5-45ce-4499-bbec-52ba4627aa6c"), "1 Официант", "111"));
            Users.Add(new User(Guid.NewGuid(), "20 Официант D_CAD+D_MD+D_CD", "7979"));
            Users.Add(new User(Guid.NewGuid(), "21 Официант c D_СD", "9529"));
            Users.Add(new User(Guid.NewGuid(), "4 Менеджер", "444"));
            Users.Add(new User(Guid.NewGuid(), "3 Менеджер", "333"));
            Users.Add(new User(Guid.NewGuid(), "Доставка централизованная", "12344321"));
        }
    }
}
