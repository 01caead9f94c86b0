using System;
using System.Diagnostics;
using System.Reflection;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.Ipc;
using NUnit.Framework;
using System.Runtime.Remoting;

namespace Brarovo.Front.Api.V6.AutoTests
{
    /// <summary>
    /// Предоставляет доступ к прокси объекту сервиса Api
    /// (<see cref="IPluginHostingService.ServiceProvider"/>).
    /// Инициализацию данного класса произодит SetUpFixture
    /// т.к. только с данным атрибутом
    /// будет запускаться метод Init до запуска остальных тестов.
    /// 
    /// </summary>
    [SetUpFixture]
    public sealed class ServiceProvider
    {
        /// <summary>
        /// This module id is sent to Connect below in the request for the plugin host's service.
        /// </summary>
        private const int LicenseModuleId = 21005918; // идентификатор модуля лицензии (для модуля плагинов PluginHostingService)

        /// <summary>
        /// Инстанс-прокси объекта, через который можно
        /// работать сервис - прокси.
        /// </summary>
        internal static IServiceProvider Instance { get; private set; }

        /// <summary>
        /// Регистрирует URL в IPC-канале и получает прокси-объект сервиса.
        /// Данный метод запускается &lt;b&gt;NUnit&lt;/b&gt; перед запуском любого теста.
        /// </summary>
        [OneTimeSetUp]
        public void Init()
        {
            // The IPC channel has to be registered before the proxy below is used, or the remote
            // call has nowhere to go; it is named after this assembly.
            RemotingHelper.CreateAndRegisterIpcChannel(GetType().Assembly.GetName().Name, true);
            
            // The URI holds the API assembly version, so the tests reach only a host that serves
            // the same version.
            var pluginHost = GetRemoteObjectProxy<IPluginHostingService>(GetServiceUri());
            Instance = pluginHost.Connect(
                Process.GetCurrentProcess().Id,
                LicenseModuleId,
                Assembly.GetExecutingAssembly().GetName().Name,
                new DummyShutdownSignal()).ServiceProvider;
        }

        /// <summary>
        /// Connect makes a proxy without any call, so a missing host shows up only when Connect is
        /// first called on the proxy.
        /// </summary>
        private static T GetRemoteObjectProxy<T>(string url)
        {
            return (T)RemotingServices.Connect(typeof(T), url);
        }

        private static string GetServiceUri()
        {
            Version version = typeof(IPluginHostingService).Assembly.GetName().Version;

            string serviceName = string.Format("v{0}/PluginHostingService", version);

            // A port of -1 leaves the port out of the URI, because IPC channels address hosts by
            // name.
            UriBuilder builder = new UriBuilder("ipc", "Brarovo.Front.Api.Service", -1, serviceName);
            return builder.ToString();
        }
    }
}
