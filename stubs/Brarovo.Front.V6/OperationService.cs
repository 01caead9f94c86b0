// Front stand-in: the operation service of API version 6 (or 7), mapped onto the restaurant.
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService : RemoteObject, IOperationService
    {
        private readonly Restaurant restaurant;

        public OperationService(Restaurant restaurant)
        {
            this.restaurant = restaurant;
        }

        public ICredentials AuthenticateByPin(string pin)
        {
            return new Credentials(restaurant.AuthenticateByPin(pin));
        }
    }

    internal sealed class Credentials : RemoteObject, ICredentials
    {
        public Credentials(User user)
        {
            User = user;
        }

        public User User { get; }
    }
}
