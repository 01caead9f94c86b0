// Stand-in for the Front's plugin API contract: the hosting service a plugin connects to over IPC.
using System;

namespace Brarovo.Front.Api.Ipc
{
    public interface IPluginHostingService
    {
        /// <summary>Registers the plugin process with the Front and returns the connected service.</summary>
        IPluginHostingService Connect(int processId, int licenseModuleId, string pluginName, DummyShutdownSignal shutdownSignal);

        /// <summary>The Front's services (operation service, notification service) for a connected plugin.</summary>
        IServiceProvider ServiceProvider { get; }
    }

    /// <summary>A shutdown signal that the plugin hands to the Front and that ignores the request to stop.</summary>
    public class DummyShutdownSignal : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
