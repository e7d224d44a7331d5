/*
 * Discovers UPnP devices of one device type on the local network and reports each arrival and
 * departure through two events, raised on thread-pool tasks. The constructor tries to get the SSDP
 * service running, waiting up to ten seconds, and then creates the device finder. If the service
 * is not ready by then, a background thread polls it once a second and creates the finder later.
 * Start, Stop and that thread share startStopSyncLock, and use finderSearchID and isStartRequested
 * to track whether a search is running or waiting for the finder. The finder calls DeviceAdded and
 * DeviceRemoved, which serialize work for each device through a lock object kept per serial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UPNPLib;
using System.ServiceProcess;
using System.Net;
using log4net;
using System.Threading.Tasks;
using ValtaNix.Core;
using BasicDeviceInfo=ValtaNix.Service.BasicDeviceInfo;
using DeviceType=Garvevik.Types.DeviceType;
using Matrox.Utilities;
// Mono's ServiceController is not implemented on Linux: the SSDP service is asked through the UPNPLib stand-in.
using ServiceController = UPNPLib.SsdpServiceController;

namespace ValtaNix.Service
{
    class UpnpMonitor : IDisposable, IUPnPDeviceFinderCallback
    {
        static readonly ILog Log = LogManager.GetLogger(typeof (UpnpMonitor));
       
        const string SsdpServiceName = "SSDPSRV";

        private UPnPDeviceFinder upnpDeviceFinder;
        /// <summary>
        /// Manual-reset and initially unsignaled: Dispose sets it to wake the watch thread from its
        /// one-second wait and end its loop, and it then stays signaled so any later wait returns
        /// at once.
        /// </summary>
        private EventWaitHandle exitSsdpWatchWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
        private object startStopSyncLock = new object();
        /// <summary>
        /// Set when Start arrives before the finder exists; the watch thread reads it under
        /// startStopSyncLock and starts the search as soon as it creates the finder.
        /// </summary>
        private bool isStartRequested;

        private Thread ssdpWatchThread;
        /// <summary>
        /// Zero is treated as "no search running": Start creates a search only when it is zero, and
        /// Stop cancels and resets it to zero.
        /// </summary>
        private int finderSearchID;

        private EventHandler<BasicDeviceInfoEventArgs> upnpDeviceFoundInternal;
        private EventHandler<DeviceSerialEventArgs> upnpDeviceLostInternal;

        /// <summary>
        /// Despite the key comment, the keys are the strings returned by GetSerialFromUDN, so
        /// "uuid:X" and "X" share one lock object.
        /// </summary>
        private Dictionary<string /*udn*/, object> deviceLocksByUdn = new Dictionary<string, object>();

        public UpnpMonitor()
        {
            bool startUpnpDeviceFinder = false;

            if (WindowsServiceInfo.IsDisabled(SsdpServiceName))
            {
                Log.Warn("SSDP service is disabled. Device discovery impossible until the SSDP service has been enabled and started.");
            }
            else
            {
                using (ServiceController ssdpController = new ServiceController(SsdpServiceName))
                {
                    // A service that is already StartPending is not started a second time; in
                    // every case the wait below decides whether discovery can begin.
                    if (ssdpController.Status != ServiceControllerStatus.Running &&
                       ssdpController.Status != ServiceControllerStatus.StartPending)
                    {
                        try
                        {
                            // A failed start is ignored here because the ten-second wait below
                            // then times out and logs the warning.
                            ssdpController.Start();
                        }
                        catch (Exception)
                        {
                            // Handled in the try block below..
                        }
                    }

                    try
                    {
                        // Throws the timeout exception if Running is not reached within ten
                        // seconds, and only then does the flag stay false.
                        ssdpController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10.0));
                        startUpnpDeviceFinder = true;
                    }
                    catch (System.ServiceProcess.TimeoutException)
                    {
                        Log.Warn("SSDP service is not running and an attempt to start it didn't succeed after 10 seconds. Device discovery impossible until the SSDP service has started.");
                    }
                }
            }

            if (startUpnpDeviceFinder)
            {
                try
                {
                    // If construction throws, the finder stays null and no watch thread is
                    // started, so Start only records isStartRequested and no events are ever
                    // raised.
                    upnpDeviceFinder = new UPnPDeviceFinder();
                }
                catch (Exception)
                {
                    // Just doesn't do any device discovery at all.
                    // Since no UpnpDeviceFound event will be fired, no one is going to care.
                }
            }
            else
            {
                // Since finderService has not been created yet, let's monitor and wait for the SSDP service to become available..
                ssdpWatchThread = new Thread(WatchSsdpServiceForStart);
                ssdpWatchThread.Start();
            }
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        public event EventHandler<BasicDeviceInfoEventArgs> UpnpDeviceFound
        {
            add
            {
                // Lock-free subscribe: combine with a snapshot and publish only if the field still
                // holds that snapshot. If another thread changed it in between, CompareExchange
                // returns the newer value, which no longer equals assumed, so the loop retries on
                // top of it instead of losing that subscriber.
                EventHandler<BasicDeviceInfoEventArgs> handler = upnpDeviceFoundInternal;
                EventHandler<BasicDeviceInfoEventArgs> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<BasicDeviceInfoEventArgs> temp = (EventHandler<BasicDeviceInfoEventArgs>)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref upnpDeviceFoundInternal, temp, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<BasicDeviceInfoEventArgs> handler = upnpDeviceFoundInternal;
                EventHandler<BasicDeviceInfoEventArgs> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<BasicDeviceInfoEventArgs> temp = (EventHandler<BasicDeviceInfoEventArgs>)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref upnpDeviceFoundInternal, temp, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as UpnpDeviceFound, applied to the lost-device handler.
        /// </summary>
        public event EventHandler<DeviceSerialEventArgs> UpnpDeviceLost
        {
            add
            {
                EventHandler<DeviceSerialEventArgs> handler = upnpDeviceLostInternal;
                EventHandler<DeviceSerialEventArgs> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<DeviceSerialEventArgs> temp = (EventHandler<DeviceSerialEventArgs>)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref upnpDeviceLostInternal, temp, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<DeviceSerialEventArgs> handler = upnpDeviceLostInternal;
                EventHandler<DeviceSerialEventArgs> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<DeviceSerialEventArgs> temp = (EventHandler<DeviceSerialEventArgs>)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref upnpDeviceLostInternal, temp, assumed);
                } while (handler != assumed);
            }
        }

        public void Start()
        {
            lock (startStopSyncLock)
            {
                // The zero check makes repeated Start calls no-ops while a search is running.
                if (finderSearchID == 0)
                {
                    if (upnpDeviceFinder != null)
                    {
                        InternalStart();
                    }
                    else
                    {
                        // Since upnpDeviceFinder is not available yet, we cannot start discovery just yet.
                        // Maybe we've just been started while waiting for the SSDP service to start/restart..
                        isStartRequested = true;
                    }
                }
            }
        }

        public void Stop()
        {
            lock (startStopSyncLock)
            {
                if (upnpDeviceFinder != null && finderSearchID != 0)
                {
                    upnpDeviceFinder.CancelAsyncFind(finderSearchID);
                    // Resetting to zero lets a later Start create a new search.
                    finderSearchID = 0;
                }
                else
                {
                    // Maybe Stop was called before the SSDP service had the chance to start? Undo the start request..
                    isStartRequested = false;
                }
            }
        }

        #region Implementation of IUPnPDeviceFinderCallback

        public void DeviceAdded(int searchID, UPnPDevice upnpDevice)
        {
            // The serial is derived before locking so that add and remove callbacks for the same
            // device take the same lock object.
            string serial = GetSerialFromUDN(upnpDevice.UniqueDeviceName);
            object lockObject = GetLockObject(serial);
            lock (lockObject)
            {
                string modelName = upnpDevice.ModelName;
                DeviceType deviceType = DeviceType.Unknown;

                // Encoder is tested first, so a model name containing both words is classed as an
                // Encoder; a name with neither stays Unknown and is rejected below.
                if (modelName.Contains("Encoder"))
                {
                    deviceType = DeviceType.Encoder;
                }
                else if (modelName.Contains("Decoder"))
                {
                    deviceType = DeviceType.Decoder;
                }

                if (string.IsNullOrEmpty(serial))
                {
                    Log.ErrorFormat("Unable to add Device with UDN '{0}' to the store - unable to extract serial number!",
                        upnpDevice.UniqueDeviceName);
                }
                else if (deviceType == DeviceType.Unknown)
                {
                    Log.ErrorFormat("Unable to add Device SN<{0}> to the store - unknown device type!", serial);
                }
                else
                {
                    var devDocAccess = upnpDevice as IUPnPDeviceDocumentAccess;
                    if (devDocAccess != null)
                    {
                        string documentUrl = devDocAccess.GetDocumentURL();
                        if (!string.IsNullOrEmpty(documentUrl))
                        {
                            IPAddress ipAddress = null;
                            // Only a host given as an IP literal is accepted; a document URL whose
                            // host is a name fails TryParse and ends in the warning below.
                            if (IPAddress.TryParse(new Uri(documentUrl).Host, out ipAddress))
                            {
                                #region Raise DeviceFound event asynchronously..

                                Action action = null;

                                Log.InfoFormat("[Discovery] Device found via UPnP: SN<{0}> at {1}.", serial, ipAddress);
                                var foundDevice = new BasicDeviceInfo(serial,
                                    ipAddress,
                                    deviceType,
                                    DeviceDiscoveryState.FoundByUpnp,
                                    DeviceLocation.WithinSameSubnet);

                                // Comparing null with null never changes the field, so this is an
                                // atomic read of the current subscriber list.
                                EventHandler<BasicDeviceInfoEventArgs> foundHandler = Interlocked.CompareExchange(ref upnpDeviceFoundInternal, null, null);
                                if (foundHandler != null)
                                {
                                    // Running the handler on a task lets the finder callback
                                    // return without waiting for subscribers; the handler and
                                    // foundDevice captured here are the ones read under the lock.
                                    Task.Factory.StartNew(
                                        action ?? (action = () => foundHandler(this, new BasicDeviceInfoEventArgs(foundDevice))));
                                }
                                #endregion
                            }
                            else
                            {
                                Log.WarnFormat("[Discovery] Device IP address failed to parse: {0} for SN<{1}>",
                                    documentUrl, serial);
                            }
                        }
                        else
                        {
                            // Reached when the device document URL is null or empty.
                            Log.WarnFormat("[Discovery] Must have a local interface to connect to the device SN<{0}>! It cannot be null!",
                                serial);
                        }
                    }
                }
            }
        }

        public void DeviceRemoved(int searchID, string uniqueDeviceName)
        {
            // Unlike DeviceAdded, nothing here checks the serial or device type, so every removal
            // reported by the finder raises the lost event.
            string serial = GetSerialFromUDN(uniqueDeviceName);
            object lockObject = GetLockObject(serial);
            lock (lockObject)
            {
                #region Raise DeviceLost event asynchronously..

                Action action = null;

                Log.InfoFormat("[Discovery] device lost: SN<{0}>", serial);
                EventHandler<DeviceSerialEventArgs> lostHandler = Interlocked.CompareExchange(ref upnpDeviceLostInternal, null, null);
                if (lostHandler != null)
                {
                    // The per-device lock orders the scheduling of these tasks, but tasks may
                    // still run in any order, so handlers cannot rely on found and lost events for
                    // one device arriving in sequence.
                    Task.Factory.StartNew(
                        action ?? (action = () => lostHandler(this, new DeviceSerialEventArgs(serial))));
                }

                #endregion
            }
        }

        /// <summary>
        /// The empty body means the end of the initial search pass is ignored; only the add and
        /// remove callbacks produce events.
        /// </summary>
        public void SearchComplete(int searchID)
        {
        }

        #endregion

        /// <summary>
        /// Case-insensitive prefix strip, for example "UUID:ABC123" and "uuid:ABC123" both give
        /// "ABC123". Other strings, including null and empty, are returned unchanged.
        /// </summary>
        static string GetSerialFromUDN(string uniqueDeviceName)
        {
            // Just strip off "UUID:" if its there..
            if (!string.IsNullOrEmpty(uniqueDeviceName) &&
                    uniqueDeviceName.StartsWith("uuid:", StringComparison.OrdinalIgnoreCase))
            {
                return uniqueDeviceName.Remove(0, "uuid:".Length);
            }

            return uniqueDeviceName;
        }

        private void WatchSsdpServiceForStart()
        {
            bool exitRequested = false;

            using (ServiceController ssdpController = new ServiceController(SsdpServiceName))
            {
                while (!exitRequested)
                {
                    // It takes 3-4 seconds (not guaranteed) for the ssdpController.Status to
                    // reflect the correct status..
                    ssdpController.Refresh();

                    if (ssdpController.Status == ServiceControllerStatus.Running)
                    {
                        lock (startStopSyncLock)
                        {
                            // Created under startStopSyncLock so that a concurrent Start sees
                            // either a null finder, and records its request, or the finder
                            // together with the search this thread starts.
                            upnpDeviceFinder = new UPnPDeviceFinder();

                            if (isStartRequested)
                            {
                                InternalStart();
                            }
                        }

                        exitRequested = true;
                    }
                    else
                    {
                        // WaitOne returns true only when Dispose sets the handle, which ends the
                        // loop; on a one-second timeout it returns false and the service is polled
                        // again.
                        exitRequested = exitSsdpWatchWaitHandle.WaitOne(TimeSpan.FromSeconds(1.0));
                    }
                }
            }
        }

        //WARNING: it doesn't do any lock.
        private void InternalStart()
        {
            // Both callers hold startStopSyncLock when they call this. The search ID is stored so
            // that Stop can cancel the search, and this instance receives the DeviceAdded and
            // DeviceRemoved callbacks.
            finderSearchID = upnpDeviceFinder.CreateAsyncFind("urn:schemas-upnp-org:device:GarvevikUpnpDevice:1", 0, this);
            upnpDeviceFinder.StartAsyncFind(finderSearchID);
        }

        private void Dispose(bool disposing)
        {
            // Stop runs first so that an active search is cancelled, or a pending start request is
            // cleared, before the watch thread is told to exit.
            if (disposing)
            {
                // Stop the UPNP discovery and cleanup
                Stop();

                // Stop watching for the SSDP service if the finder was not created yet..
                if (ssdpWatchThread != null)
                {
                    exitSsdpWatchWaitHandle.Set();
                    // The join is bounded to two seconds so that Dispose cannot block indefinitely
                    // on the watch thread.
                    ssdpWatchThread.Join(TimeSpan.FromSeconds(2.0));
                    ssdpWatchThread = null;
                }

                if (exitSsdpWatchWaitHandle != null)
                {
                    // Disposed after the watch thread has been signaled and joined, because that
                    // thread waits on this handle.
                    exitSsdpWatchWaitHandle.Dispose();
                }
            }
        }

        private object GetLockObject(string udn)
        {
            object lockObject;

            // The dictionary's SyncRoot guards only the lookup and insert; the per-device lock
            // that is returned is taken by the caller outside this lock.
            lock (((System.Collections.ICollection)deviceLocksByUdn).SyncRoot)
            {
                // The first callback for a serial creates its lock object, and every later
                // callback for that serial reuses it.
                if (!deviceLocksByUdn.TryGetValue(udn, out lockObject))
                {
                    lockObject = new object();
                    deviceLocksByUdn.Add(udn, lockObject);
                }
            }

            return lockObject;
        }
    }
}
