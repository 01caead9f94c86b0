// Front stand-in: a user of the restaurant.
using System;

namespace Brarovo.Front.Model
{
    public sealed class User
    {
        public User(Guid id, string name, string pin)
        {
            Id = id;
            Name = name;
            Pin = pin;
        }

        public Guid Id { get; }
        public string Name { get; }
        public string Pin { get; }
    }
}
