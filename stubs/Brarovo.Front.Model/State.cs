// Front stand-in: everything that changes in the restaurant, kept together so that a submit can be undone whole.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed partial class State
    {
        public Dictionary<Guid, Order> Orders = new Dictionary<Guid, Order>();
        public int LastOrderNumber;

        public State Copy()
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return (State)formatter.Deserialize(stream);
            }
        }
    }
}
