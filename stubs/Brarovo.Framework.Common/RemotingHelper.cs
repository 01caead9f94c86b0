// Stand-in for the maker's framework (Brarovo.Framework.Common): registers the IPC channel a suite talks over.
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

namespace Brarovo.Framework.Common
{
    public static class RemotingHelper
    {
        /// <summary>
        /// Registers an IPC channel named after <paramref name="name"/>. With <paramref name="allowCallbacks"/>
        /// the channel also listens on a port of its own, so the server can call back objects that this
        /// process hands over (shutdown signals, notification handlers).
        /// </summary>
        public static IpcChannel CreateAndRegisterIpcChannel(string name, bool allowCallbacks)
        {
            IDictionary properties = new Hashtable();
            properties["name"] = name;
            if (allowCallbacks)
                properties["portName"] = name + "." + Process.GetCurrentProcess().Id;
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            var channel = new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider);
            ChannelServices.RegisterChannel(channel, false);
            return channel;
        }
    }
}
