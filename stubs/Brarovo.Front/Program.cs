// Front stand-in: registers the IPC port the suites connect to and publishes one PluginHostingService per
// contract version, at v{contract assembly version}/PluginHostingService. Runs until it is stopped.
extern alias V5;
extern alias V6;
extern alias V7;

using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Brarovo.Front.Model;

namespace Brarovo.Front
{
    internal static class Program
    {
        private const string PortName = "Brarovo.Front.Api.Service";

        private static void Main()
        {
            var properties = new Hashtable { ["portName"] = PortName, ["name"] = PortName };
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full, Next = new FaultSinkProvider() };
            ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);

            var restaurant = new Restaurant();
            Publish(V5::Brarovo.Front.Service.Host.ContractVersion, V5::Brarovo.Front.Service.Host.CreatePluginHostingService(restaurant));
            Publish(V6::Brarovo.Front.Service.Host.ContractVersion, V6::Brarovo.Front.Service.Host.CreatePluginHostingService(restaurant));
            Publish(V7::Brarovo.Front.Service.Host.ContractVersion, V7::Brarovo.Front.Service.Host.CreatePluginHostingService(restaurant));
            Console.WriteLine("ready");
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Publish(Version version, MarshalByRefObject service)
        {
            var uri = string.Format("v{0}/PluginHostingService", version);
            RemotingServices.Marshal(service, uri);
            Console.WriteLine("serving ipc://{0}/{1}", PortName, uri);
        }
    }
}
