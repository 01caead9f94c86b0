using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.Ipc;
using NUnit.Framework;

namespace Brarovo.Front.Api.V7.AutoTests
{
    /// <summary>
    /// Подключается к сервису Api фронта и задаёт <see cref="PluginContext.Operations"/>,
    /// через который работают все тесты.
    /// Инициализацию данного класса произодит SetUpFixture,
    /// т.к. только с данным атрибутом метод Init запускается до остальных тестов.
    /// </summary>
    [SetUpFixture]
    public sealed class ServiceProvider
    {
        /// <summary>
        /// This module id is sent to Connect below in the request for the plugin host's service.
        /// </summary>
        private const int LicenseModuleId = 21005918; // идентификатор модуля лицензии (для модуля плагинов PluginHostingService)

        /// <summary>
        /// Инстанс-прокси объекта, через который можно работать с сервисами фронта.
        /// </summary>
        internal static IServiceProvider Instance { get; private set; }

        /// <summary>
        /// Регистрирует IPC-канал, получает прокси-объект сервиса и задаёт PluginContext.Operations.
        /// </summary>
        [OneTimeSetUp]
        public void Init()
        {
            RemotingHelper.CreateAndRegisterIpcChannel(GetType().Assembly.GetName().Name, true);

            var pluginHost = GetRemoteObjectProxy<IPluginHostingService>(GetServiceUri());
            Instance = pluginHost.Connect(
                Process.GetCurrentProcess().Id,
                LicenseModuleId,
                Assembly.GetExecutingAssembly().GetName().Name,
                new DummyShutdownSignal()).ServiceProvider;
            PluginContext.Operations = Instance.GetService<IOperationService>();
        }

        private static T GetRemoteObjectProxy<T>(string url)
        {
            return (T)RemotingServices.Connect(typeof(T), url);
        }

        private static string GetServiceUri()
        {
            Version version = typeof(IPluginHostingService).Assembly.GetName().Version;

            string serviceName = string.Format("v{0}/PluginHostingService", version);

            // A port of -1 leaves the port out of the URI, because IPC channels address hosts by name.
            return new UriBuilder("ipc", "Brarovo.Front.Api.Service", -1, serviceName).ToString();
        }
    }
}
