// Front stand-in: the one in-memory restaurant that every API version works on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        private readonly object sync = new object();

        public Restaurant()
        {
            Seed();
        }

        public List<User> Users { get; } = new List<User>();

        /// <summary>What changes; replaced whole when a submit fails.</summary>
        public State State { get; private set; } = new State();

        /// <summary>Runs <paramref name="action"/> under the restaurant's lock: one change at a time.</summary>
        public T Locked<T>(Func<T> action)
        {
            lock (sync)
                return action();
        }

        public void Locked(Action action)
        {
            lock (sync)
                action();
        }

        /// <summary>Applies the changes all or nothing: when one of them throws, the state is restored.</summary>
        public void Submit(Action changes)
        {
            lock (sync)
            {
                var backup = State.Save();
                try
                {
                    changes();
                }
                catch
                {
                    State = State.Load(backup);
                    throw;
                }
            }
        }

        /// <summary>Runs <paramref name="action"/> as a submit of its own.</summary>
        public T Submit<T>(Func<T> action)
        {
            var result = default(T);
            Submit(() => { result = action(); });
            return result;
        }

        public User AuthenticateByPin(string pin)
        {
            if (pin == null)
                throw new ArgumentNullException(nameof(pin));
            if (pin.Length == 0 || !pin.All(c => c >= '0' && c <= '9'))
                throw new ArgumentException("A PIN consists of digits only.", nameof(pin));
            return Locked(() => Users.FirstOrDefault(user => user.Pin == pin))
                ?? throw new Fault(FaultKind.Authentication, "No user has this PIN.");
        }
    }
}
