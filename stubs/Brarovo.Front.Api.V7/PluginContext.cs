// Stand-in for the Front's plugin API contract, version 7: the services a plugin works through.
namespace Brarovo.Front.Api
{
    public static class PluginContext
    {
        /// <summary>The Front's operation service; set once the plugin has connected.</summary>
        public static IOperationService Operations { get; set; }
    }
}
