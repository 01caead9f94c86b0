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
            return Load(Save());
        }

        /// <summary>The state as it is now, to be restored by <see cref="Load"/> (a submit's backup: only a failed
        /// submit pays for reading it back).</summary>
        public byte[] Save()
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, this);
                return stream.ToArray();
            }
        }

        public static State Load(byte[] saved)
        {
            using (var stream = new MemoryStream(saved))
                return (State)new BinaryFormatter().Deserialize(stream);
        }
    }
}
