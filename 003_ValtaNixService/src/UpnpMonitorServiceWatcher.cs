using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace ValtaNix.Service
{
	class UPnPMonitorServiceWatcher
	{
		const string ServiceName = "ValtaNix.UPnPMonitor";
		Thread serviceStateWatcher;
		bool stopThread;
		object threadStartStopSync = new object();

		public UPnPMonitorServiceWatcher()
		{
			serviceStateWatcher = new Thread(ServiceStateThreadProc);
			serviceStateWatcher.Name = "ValtaNix.UPnpMonitor.WatcherThread";
		}

		public void StartThread()
		{
			lock (threadStartStopSync)
			{
				if (serviceStateWatcher != null)
				{
					StopUPnPMonitorService();
					serviceStateWatcher.Start();
				}
			}
		}

		public void StopThread()
		{
			lock (threadStartStopSync)
			{
				if (serviceStateWatcher != null)
				{
					stopThread = true;
					serviceStateWatcher.Join(5000);
				}
			}
		}

		private void StopUPnPMonitorService()
		{
			try
			{
				ServiceController upnpMonitorService = new ServiceController(ServiceName);
				if (upnpMonitorService != null)
				{
					if (upnpMonitorService.Status == ServiceControllerStatus.Running)
					{
						upnpMonitorService.Stop();

						try
						{
							upnpMonitorService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(10000));	// Wait for 10sec
						}
						catch (System.ServiceProcess.TimeoutException) 
						{}
					}
				}
			}
			catch (ArgumentException) { }
			catch (InvalidOperationException) { }
		}

		private void ServiceStateThreadProc()
		{
			while (!stopThread)
			{
				try
				{
					ServiceController upnpMonitorService = new ServiceController(ServiceName);
					if (upnpMonitorService != null)
					{
						if (upnpMonitorService.Status != ServiceControllerStatus.Running)
						{
							upnpMonitorService.Start();
							try
							{
								upnpMonitorService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(10000));
							}
							catch (System.ServiceProcess.TimeoutException) 
							{}
						}
					}

					Thread.Sleep(5000);
				}
				catch (ArgumentException) { Thread.Sleep(5000); }
				catch (InvalidOperationException) { Thread.Sleep(5000); }
			}
		}
	}
}
