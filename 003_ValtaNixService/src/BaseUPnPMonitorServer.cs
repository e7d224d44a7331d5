using System;
using System.Linq;
using System.Runtime.Remoting;

namespace ValtaNix.Service
{
	public abstract class BaseUPnPMonitorServer : MarshalByRefObject
	{
		public const string ServiceID = "urn:upnp-org:serviceId:GarvevikUpnpService";
		public const string DeviceUrn = "urn:schemas-upnp-org:device:GarvevikUpnpDevice:1";
		public const string DeviceModelName = "Garvevik";
		public const string LegacyDeviceModelName = "GarvevikUpnpDevice";
		public const string GetSerialNumberString = "GetSerialNumber";
		public const string GetDeviceTypeString = "GetDeviceType";
		public const string GetJanusRevisionString = "GetJanusRevision";
		public const string GetDeviceSKUString = "GetDeviceSKU";
		public const string GetFirmwareRevisionString = "GetFirmwareRevision";
		public const string GetPCBRevisionString = "GetPCBRevision";

		public static String ServerChannel
		{
			get { return "MatroxRemoteUPnPMonitorServerIpc"; }
		}

		public static String RemoteObjectIdentifier
		{
			get { return "MatroxRemoteUPnPMonitorServerIpc.rem"; }
		}

		public static String ServerAddress
		{
			get { return "ipc://" + ServerChannel + "/" + RemoteObjectIdentifier; }
		}

		/// <summary>
		/// A device provider calls AddUPnPDevice when it has found a new device of this type.
		/// </summary>
		/// <param name="upnpDeviceInfo"></param>
		public abstract void AddUPnPDevice(UPnPDeviceInfos upnpDeviceInfo);

		/// <summary>
		/// A device provider calls RemoveUPnPDevice when a device of this type has dissapeared from the network.
		/// </summary>
		/// <param name="upnpDeviceInfo"></param>
		public abstract void RemoveUPnPDevice(UPnPDeviceInfos upnpDeviceInfo);
	}

	/// <summary>
	/// When a new UPnP device was discovered, the provider passes a UPnPDeviceInfos object
	/// </summary>
	[Serializable]
	public class UPnPDeviceInfos
	{
		public UPnPDeviceInfos()
		{
		}

		public UPnPDeviceInfos(String deviceType, String udn, String locationURL, String friendlyName,
 String manufacturerName, String modelName, String modelDescription, String interfaceToHost)
		{
			this.DeviceType = deviceType;
			this.UDN = udn;
			this.LocationURL = locationURL;
			this.FriendlyName = friendlyName;
			this.ManufacturerName = manufacturerName;
			this.ModelName = modelName;
			this.ModelDescription = modelDescription;
			this.InterfaceToHost = interfaceToHost;
		}

		public String DeviceType
		{
			get;
			set;
		}

		public String UDN
		{
			get;
			set;
		}

		public String LocationURL
		{
			get;
			set;
		}

		public String FriendlyName
		{
			get;
			set;
		}

		public String ManufacturerName
		{
			get;
			set;
		}

		public String ModelName
		{
			get;
			set;
		}

		public String ModelDescription
		{
			get;
			set;
		}

		public String InterfaceToHost
		{
			get;
			set;
		}
	}

	public class UpnpMonitorServer : BaseUPnPMonitorServer
	{
		public UpnpMonitorServer() : base()
		{
		}

		public static void InitRemoting()
		{
            System.Runtime.Remoting.Channels.Ipc.IpcServerChannel serverChannel = new System.Runtime.Remoting.Channels.Ipc.IpcServerChannel(BaseUPnPMonitorServer.ServerChannel);

            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(serverChannel, false);
            System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(typeof(UpnpMonitorServer), BaseUPnPMonitorServer.RemoteObjectIdentifier, System.Runtime.Remoting.WellKnownObjectMode.Singleton);
		}

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public override void AddUPnPDevice(UPnPDeviceInfos upnpDeviceInfo)
		{
			UpnpMonitor.Instance.AddUPnPDevice( upnpDeviceInfo );
		}
		
		public override void RemoveUPnPDevice(UPnPDeviceInfos upnpDeviceInfo )
		{
			UpnpMonitor.Instance.RemoveUPnPDevice( upnpDeviceInfo );
		}
	}
}
