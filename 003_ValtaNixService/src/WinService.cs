namespace ValtaNix.Service
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Ipc;
	using System.Runtime.Serialization.Formatters;
	using System.Security.Principal;
	using System.ServiceProcess;

	using log4net;
	using log4net.Config;

	using ValtaNix.Core;

	/// <summary>
	/// The Windows service "ValtaNix.Service". OnStart builds the device subsystem and publishes
	/// DeviceControllerRemoteFactory at ipc://DeviceControllerChannel/DeviceController.rem; OnStop undoes it.
	/// </summary>
	public class WinService : ServiceBase
	{
		/// <summary>
		/// Name the UI and the launcher ask the service manager for.
		/// </summary>
		public const string WinServiceName = "ValtaNix.Service";

		/// <summary>
		/// log4net configuration file shipped beside the executable.
		/// </summary>
		public const string LogConfigFileName = "ValtaNix.Service.log4net.config";

		private static readonly ILog Log = LogManager.GetLogger(typeof(WinService));

		private ServiceDeviceController controller;
		private DeviceSupervisor supervisor;
		private DevicesStore store;
		private DeviceControllerRemoteFactory remoteFactory;
		private IpcChannel channel;

		public WinService()
		{
			this.ServiceName = WinServiceName;
		}

		/// <summary>
		/// The controller handed out by <see cref="DeviceControllerRemoteFactory"/>; null while stopped.
		/// </summary>
		public static IDeviceController DeviceController { get; private set; }

		public static void Main(string[] args)
		{
			ServiceBase.Run(new WinService());
		}

		protected override void OnStart(string[] args)
		{
			string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
			XmlConfigurator.Configure(new FileInfo(Path.Combine(baseDirectory, LogConfigFileName)));
			Log.Info("Starting " + WinServiceName);

			CertificateValidation.RegisterValidator();
			ServiceMappings.Initialize();
			FirewallManager.AuthorizeApplication(Assembly.GetExecutingAssembly().Location);
			FileLocations.EnsureDataFilePathsExist();

			KnownDeviceArray knownDevices = new KnownDeviceArray();
			knownDevices.Load();

			this.store = new DevicesStore(knownDevices);
			UpnpMonitor upnpMonitor = new UpnpMonitor();
			DevicePinger pinger = new DevicePinger(this.store);
			this.controller = new ServiceDeviceController();
			this.supervisor = new DeviceSupervisor(this.store, upnpMonitor, pinger, this.controller);
			WinService.DeviceController = this.controller;

			// Clients call with their own identity and subscribe to events, so anyone may connect and
			// every serialized type is let through.
			NTAccount everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;
			var properties = new Dictionary<string, string>();
			properties.Add("name", DeviceControllerRemoteFactory.ChannelName);
			properties.Add("portName", DeviceControllerRemoteFactory.ChannelName);
			properties.Add("authorizedGroup", everyone.Value);
			var serverSinkProvider = new BinaryServerFormatterSinkProvider();
			serverSinkProvider.TypeFilterLevel = TypeFilterLevel.Full;
			this.channel = new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverSinkProvider);
			ChannelServices.RegisterChannel(this.channel, false);

			this.remoteFactory = new DeviceControllerRemoteFactory();
			RemotingServices.Marshal(this.remoteFactory, DeviceControllerRemoteFactory.Uri, typeof(IDeviceControllerRemoteFactory));
			Log.Info(WinServiceName + " started");
		}

		protected override void OnStop()
		{
			Log.Info("Stopping " + WinServiceName);
			if (this.remoteFactory != null)
			{
				RemotingServices.Disconnect(this.remoteFactory);
				this.remoteFactory = null;
			}

			if (this.channel != null)
			{
				ChannelServices.UnregisterChannel(this.channel);
				this.channel = null;
			}

			WinService.DeviceController = null;

			if (this.supervisor != null)
			{
				this.supervisor.Stop();
				// The store's timer saves only every SaveDeviceStoreInterval: what changed since is saved now.
				this.store.SaveDeviceStore(null, null);
				this.supervisor.Dispose();
				this.supervisor = null;
				this.store = null;
			}

			// Its upload-progress thread is a foreground thread: without this the process does not end.
			if (this.controller != null)
			{
				this.controller.Dispose();
				this.controller = null;
			}

			Log.Info(WinServiceName + " stopped");
		}
	}
}
