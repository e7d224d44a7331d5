// Stand-in for System.ServiceProcess.ServiceController as UpnpMonitor uses it on the Windows SSDP Discovery
// service (SSDPSRV). Mono's ServiceController throws NotImplementedException on Linux, and the finder
// stand-in (UPnPDeviceFinder) needs no SSDP service, so this controller always reports Running.
namespace UPNPLib
{
	using System;
	using System.ServiceProcess;

	/// <summary>
	/// Controls (here: reports) the SSDP Discovery service that UPnP discovery relies on.
	/// </summary>
	public sealed class SsdpServiceController : IDisposable
	{
		public SsdpServiceController(string serviceName)
		{
		}

		public ServiceControllerStatus Status
		{
			get { return ServiceControllerStatus.Running; }
		}

		public void Start()
		{
		}

		public void Refresh()
		{
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
		}

		public void Dispose()
		{
		}
	}
}
