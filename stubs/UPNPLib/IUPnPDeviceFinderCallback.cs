// Stand-in for UPNPLib's IUPnPDeviceFinderCallback (Windows UPnP COM API, upnp.dll).
namespace UPNPLib
{
	/// <summary>
	/// Receives the results of an asynchronous find started by <see cref="UPnPDeviceFinder"/>.
	/// </summary>
	public interface IUPnPDeviceFinderCallback
	{
		void DeviceAdded(int lFindData, UPnPDevice pDevice);

		void DeviceRemoved(int lFindData, string bstrUDN);

		void SearchComplete(int lFindData);
	}
}
