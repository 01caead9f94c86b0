/*
 * Runs once per test run as an NUnit setup fixture and connects over .NET Remoting IPC to a plugin
 * hosting service, so that tests can reach server types through Instance. Init registers an IPC
 * channel named after the test assembly. It then builds a versioned service URI from the front API
 * assembly version, gets a proxy and calls Connect with the process id and module id. Instance
 * stays null until Init has run.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.Ipc;
using Brarovo.Front.Api.V5;

namespace Brarovo.Front.Api.V5.AutoTests
{
	/// <summary>
	/// Получает IoC-контейнер для доступа к серверным классам
	/// </summary>
	[SetUpFixture]
	public sealed class ServiceProvider
	{
		private const int LicenseModuleId = 21005918;

		/// <summary> Получить доступ к внутренним типам RMS </summary>
		internal static IServiceProvider Instance
		{
			get; private set;
		}

		[OneTimeSetUp]
		public void Init()
		{
			RemotingHelper.CreateAndRegisterIpcChannel(GetType().Assembly.GetName().Name, true);

			Instance = GetRemoteObjectProxy<IPluginHostingService>(GetServiceUri())
				.Connect(Process.GetCurrentProcess().Id, LicenseModuleId, Assembly.GetExecutingAssembly().GetName().Name, new DummyShutdownSignal())
				.ServiceProvider;
		}

		private static T GetRemoteObjectProxy<T>(string url)
		{
			return (T)RemotingServices.Connect(typeof(T), url);
		}

		private static string GetServiceUri()
		{
			var frontApiAssemblyVersion = typeof(IPluginHostingService).Assembly.GetName().Version;
			var serviceUri = string.Format("v{0}/PluginHostingService", frontApiAssemblyVersion);

			return new UriBuilder("ipc", "Brarovo.Front.Api.Service", -1, serviceUri).ToString();
		}

	}
}
