// Front stand-in: what API version 5 publishes, and how it names each fault.
using System;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.Ipc;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    public static class Host
    {
        public static Version ContractVersion => typeof(IPluginHostingService).Assembly.GetName().Version;

        public static MarshalByRefObject CreatePluginHostingService(Restaurant restaurant)
        {
            FaultSinkProvider.Translators[typeof(IPluginHostingService).Assembly] = Translate;
            FaultSinkProvider.Translators[typeof(Host).Assembly] = Translate;
            return new PluginHostingService(new ServiceProvider(new OperationService(restaurant)));
        }

        private static Exception Translate(Fault fault)
        {
            switch (fault.Kind)
            {
                case FaultKind.Authentication:
                    return new AuthenticationException(fault.Message);
                default:
                    return new InvalidOperationException(fault.Message);
            }
        }
    }
}
