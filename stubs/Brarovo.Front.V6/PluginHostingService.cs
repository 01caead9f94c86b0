// Front stand-in: the hosting service a plugin connects to, and the service provider it hands out.
using System;
using Brarovo.Front.Api.Ipc;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class PluginHostingService : RemoteObject, IPluginHostingService
    {
        public PluginHostingService(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        public IServiceProvider ServiceProvider { get; }

        public IPluginHostingService Connect(int processId, int licenseModuleId, string pluginName, DummyShutdownSignal shutdownSignal)
        {
            Console.WriteLine("v{0}: plugin {1} connected (process {2}, module {3})", Host.ContractVersion, pluginName, processId, licenseModuleId);
            return this;
        }
    }

    internal sealed class ServiceProvider : RemoteObject, IServiceProvider
    {
        private readonly object[] services;

        public ServiceProvider(params object[] services)
        {
            this.services = services;
        }

        public object GetService(Type serviceType)
        {
            return Array.Find(services, serviceType.IsInstanceOfType);
        }
    }
}
