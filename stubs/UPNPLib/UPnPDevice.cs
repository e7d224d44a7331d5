// Stand-in for UPNPLib's UPnPDevice and IUPnPDeviceDocumentAccess (Windows UPnP COM API, upnp.dll):
// a device read from its UPnP description document, with the members ValtaNix.Service calls.
namespace UPNPLib
{
	/// <summary>
	/// Gives the URL of the description document a device was read from.
	/// </summary>
	public interface IUPnPDeviceDocumentAccess
	{
		string GetDocumentURL();
	}

	/// <summary>
	/// A device found by <see cref="UPnPDeviceFinder"/>.
	/// </summary>
	public class UPnPDevice : IUPnPDeviceDocumentAccess
	{
		private readonly string documentUrl;

		public UPnPDevice(string documentUrl, string uniqueDeviceName, string modelName, string type)
		{
			this.documentUrl = documentUrl;
			UniqueDeviceName = uniqueDeviceName;
			ModelName = modelName;
			Type = type;
		}

		/// <summary>The device's UDN, e.g. "uuid:SERIAL".</summary>
		public string UniqueDeviceName { get; private set; }

		public string ModelName { get; private set; }

		/// <summary>The device type URN.</summary>
		public string Type { get; private set; }

		public string GetDocumentURL()
		{
			return this.documentUrl;
		}
	}
}
