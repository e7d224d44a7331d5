namespace ValtaNix.Service
{
    using log4net;
    using Matrox.Utilities;
    using Garvevik.Types;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Instances of DeviceSupervisors manage the lifetime of encoders/decoders within ValtaNix.Service.
    /// </summary>
    internal class DeviceSupervisor : IDisposable
    {
        /// <summary>
        /// For logging.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeviceSupervisor));

        /// <summary>
        /// Store of the supervised devices.
        /// </summary>
        private DevicesStore deviceStore;

        /// <summary>
        /// Manage device discovery.
        /// </summary>
        private UpnpMonitor upnpMonitor;

        /// <summary>
        /// Scans the network, looking for encoders and decoders.
        /// </summary>
        private DevicePinger devicePinger;

        /// <summary>
        /// Device list controller for ValtaNix.Service.
        /// </summary>
        private ServiceDeviceController deviceController;

        //####### Device context monitors, one for each encoder/decoder in the store ########
        /// <summary>
        /// Manages context monitors, synchronize access to the context monitor list.
        /// </summary>
        private ReaderWriterLockSlim devContextMonitorsLockSlim = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Context monitors mapping from device serial number to context.
        /// </summary>
        private Dictionary<string, DeviceContextMonitor> devContextMonitorBySerial = new Dictionary<string, DeviceContextMonitor>();
        /// <summary>
        /// Context monitors for unknown devices (serial number is not available from Upnp), since they are in 
        /// a different subnet. Serial numbers are retrieved when contacting.
        /// </summary>
        private List<DeviceContextMonitor> unknownDevContextMonitors = new List<DeviceContextMonitor>();
        /// <summary>
        /// Unknown-device monitors whose next failure is reported: each ContactDevice call reports one failure.
        /// </summary>
        private HashSet<DeviceContextMonitor> contactFailuresToReport = new HashSet<DeviceContextMonitor>();

        /// <summary>
        /// Instantiate all necessary components of the device subsystem provided.
        /// </summary>
        public DeviceSupervisor(DevicesStore store, UpnpMonitor upnpMonitor, DevicePinger pinger, ServiceDeviceController controller)
        {
            this.deviceStore = store;
            this.upnpMonitor = upnpMonitor;
            this.devicePinger = pinger;
            this.deviceController = controller;

            // attach the supervisor to the controller
            this.deviceController.Supervisor = this;

            // hook device discovery
            this.upnpMonitor.UpnpDeviceFound += this.UpnpMonitor_DeviceFound;
            // UPnP loss and ping loss share one handler, so a device lost by either path is marked
            // Lost in the same way.
            this.upnpMonitor.UpnpDeviceLost  += this.DeviceLostHandler;
            devicePinger.DeviceLost   += this.DeviceLostHandler;

            // hook context retrieval
            DeviceContextMonitor.ContextRetrieved += this.DeviceContextMonitor_ContextRetrieved;
            DeviceContextMonitor.ContactFailed += this.DeviceContextMonitor_ContactFailed;

            // Start service
            this.upnpMonitor.Start();
            // Discovery starts before the stored devices are re-contacted, so advertisements may
            // already be arriving while the loop below runs.
            this.devicePinger.Start();

            // reload list of ignore devices from previous session, and try re-contacting them
            foreach (CompleteDeviceInfo device in this.deviceStore.DeviceList)
            {
                // Only devices recorded as being in a different subnet are re-contacted here;
                // same-subnet devices are expected to reappear through UPnP advertisements.
                if (device.Location == DeviceLocation.InDifferentSubnet)
                {
                    // Copied into a local so each task captures its own device rather than the
                    // shared loop variable.
                    var currentDevice = device;
                    // Contacting runs on a worker task so that the constructor does not wait on
                    // the lock or the network for each stored device.
                    Task.Factory.StartNew(() => { ContactDevice(currentDevice.Address, currentDevice.SerialNumber); });
                }
            }
        }

        /// <summary>
        /// All the devices currently under supervision.
        /// </summary>
        public ICollection < CompleteDeviceInfo > DeviceList
        {
            get
            {
                return this.deviceStore.DeviceList;
            }
        }

#region IDisposable Members

        /// <summary>
        /// Implements IDisposeable.
        /// We clean up all the resources we own.
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );
        }

        /// <summary>
        /// Stops all underlying services, but don't free them up and don't discard contents (in case StartService
        /// is called).
        /// </summary>
        public void Stop( )
        {
            if( this.upnpMonitor != null )
            {
                this.upnpMonitor.Stop();
            }
            if( this.devicePinger != null )
            {
                this.devicePinger.Stop();
            }
        }

#endregion //IDisposable Members

        /// <summary>
        /// Contact a device (in a different subnet). Device is added to store, with NotDiscovered state.
        /// Device may later update its state through a valid GetAll call.
        /// </summary>
        /// <param name="deviceAddress"></param>
        public void ContactDevice(IPAddress deviceAddress, string deviceSerial)
        {
            // An upgradeable read lock lets both lists be searched and then upgraded to a write
            // lock without releasing it in between, so two callers cannot both add a monitor for
            // the same address. Only one thread at a time can hold the upgradeable lock.
            this.devContextMonitorsLockSlim.EnterUpgradeableReadLock();
            try
            {
                //Iterate through managed devices to find if we already contact the device
                bool isDeviceAlreadyMonitored = false;
                // Matching is done by address because the caller may not yet know the real serial
                // for a device in another subnet.
                foreach (var ctxMon in this.devContextMonitorBySerial.Values)
                {
                    // IPAddress does not overload ==, so addresses are compared with Equals: an
                    // equal address held in a different IPAddress instance matches here.
                    if (Equals(ctxMon.Address, deviceAddress))
                    {
                        Log.WarnFormat("[Discovery] ContactDevice: {0} already monitored for {1}", ctxMon.Address, ctxMon.SerialNumber);
                        isDeviceAlreadyMonitored = true;
                        break;
                    }
                }
                
                if (!isDeviceAlreadyMonitored)
                {
                    // A device that is already being contacted but has not answered yet is found
                    // here, which stops a second monitor from being created for the same address.
                    DeviceContextMonitor unknownDevCtxMon = this.unknownDevContextMonitors.Find(mon => (Equals(mon.Address, deviceAddress)));
                    if(null == unknownDevCtxMon)
                    {
                        this.devContextMonitorsLockSlim.EnterWriteLock();
                        try
                        {
                            // The new monitor stays in the unknown list until its first context
                            // reports a serial; the ContextRetrieved handler then moves it into
                            // the serial map.
                            this.unknownDevContextMonitors.Add(unknownDevCtxMon = new DeviceContextMonitor(deviceSerial, deviceAddress));
                        }
                        finally
                        {
                            this.devContextMonitorsLockSlim.ExitWriteLock();
                        }
                    }
                    else
                    {
                        Log.WarnFormat("[Discovery] ContactDevice: {0} already monitored for an unknown device", unknownDevCtxMon.Address);
                    }

                    // Still under the upgradeable lock, so the monitor's first failure waits for this.
                    this.devContextMonitorsLockSlim.EnterWriteLock();
                    try
                    {
                        this.contactFailuresToReport.Add(unknownDevCtxMon);
                    }
                    finally
                    {
                        this.devContextMonitorsLockSlim.ExitWriteLock();
                    }
                }
            }
            finally
            {
                this.devContextMonitorsLockSlim.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Remove a device from the list, and stop monitoring it. A new device with same serial can be added.
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns>true if device was found, false if device was not in the list.</returns>
        public bool RemoveDevice(string serialNumber)
        {
            CompleteDeviceInfo removed = this.deviceStore.RemoveDevice(serialNumber);
            if (removed != null)
            {
                this.devicePinger.RemoveDevice(removed.SerialNumber);
                // A same-subnet device keeps its monitor and only has its marks reset, because
                // UPnP may find it again. A monitor for a device in a different subnet is
                // disposed, since nothing would rediscover it.
                if (removed.Location == DeviceLocation.WithinSameSubnet)
                {
                    ResetDCMonitor(removed);
                }
                else
                {
                    RemoveDCMonitor(removed);
                }
                // The device is passed as the old value and null as the new value, with
                // Accessibility as the change, which tells listeners the device was removed from
                // the list.
                this.deviceController.OnDeviceListChanged(new DeviceChangedEventArgs(serialNumber, removed, null, DeviceChanges.Accessibility, false));
            }
            return (removed != null);
        }

        /// <summary>
        /// Returns the context monitor URI for the device specified.
        /// </summary>
        /// <param name="deviceSerial">Serial number of the device.</param>
        public string GetUriFromSerial(string deviceSerial)
        {
            // Stays null for an unknown serial, and also for a device that is still in the unknown
            // list, because only the serial map is searched.
            string requestUri = null;

            this.devContextMonitorsLockSlim.EnterReadLock();
            try
            {
                DeviceContextMonitor devCtxMon = null;
                if (this.devContextMonitorBySerial.TryGetValue(deviceSerial, out devCtxMon))
                {
                    requestUri = devCtxMon.Uri;
                }
            }
            finally
            {
                this.devContextMonitorsLockSlim.ExitReadLock();
            }

            return requestUri;
        }

        /// <summary>
        /// Update a device in the list.
        /// </summary>
        public void UpdateDevice(string deviceSerial, DeviceDiscoveryState state, ContextData context)
        {
            DeviceChangedEventArgs deviceWithChanges = this.deviceStore.UpdateDevice(deviceSerial, state, context);
            if (deviceWithChanges != null)
            {
                CompleteProcessingOfDeviceChange(deviceWithChanges);
            }
        }

#region Private Members

        /// <summary>
        /// Returns the device type based on context data.
        /// </summary>
        private static DeviceType GetDeviceTypeFromContext(ContextData context)
        {
            if (context.Info is DecoderInfoData)
            {
                // A context whose Info is neither decoder nor encoder data, including null Info,
                // gives Unknown. The callers shown only pass contexts whose Info is not null.
                return DeviceType.Decoder;
            }
            if (context.Info is EncoderInfoData)
            {
                return DeviceType.Encoder;
            }
            return DeviceType.Unknown;
        }

        /// <summary>
        /// Update the MAC address.
        /// </summary>
        private static void UpdateMacAddress(CompleteDeviceInfo info)
        {
            IPAddress deviceAddress;
            // The lock is held only while the address is read and while the result is written, and
            // not during the MAC lookup, which may block on the network.
            lock (info.SyncLock)
            {
                deviceAddress = info.Address;
            }
            string macAddress = NetworkHelper.GetMacAddress(deviceAddress);

            lock (info.SyncLock)
            {
                info.MacAddress = macAddress;
            }
        }

#region Event Handlers

        /// <summary>
        /// Device got lost by UPNP. Mark device state
        /// </summary>
        private void DeviceLostHandler(object sender, DeviceSerialEventArgs e)
        {
            // update device in store
            CompleteDeviceInfo removed = this.deviceStore.UpdateDeviceDiscoveryState(e.Serial, DeviceDiscoveryState.Lost);
            // A null result means the store had no such serial, so pinging is not stopped and no
            // change is reported.
            if (removed != null)
            {
                // stop scanning for device
                this.devicePinger.RemoveDevice(removed.SerialNumber);
                this.deviceController.OnDeviceChanged(new DeviceChangedEventArgs(removed.SerialNumber, removed, null, DeviceChanges.Accessibility, false));

                // the context monitor remains in the list of monitors, still try to retrieve a context
            }
        }

        /// <summary>
        /// Handle an UPnP advertisement.
        /// </summary>
        private void UpnpMonitor_DeviceFound(object sender, BasicDeviceInfoEventArgs e)
        {
            // This is checked because Dispose sets the store to null while UPnP events can still
            // arrive.
            if (this.deviceStore != null)
            {
                DeviceChangedEventArgs deviceWithChanges = this.deviceStore.AddOrUpdateDevice( e.Info, null );
                if (deviceWithChanges != null)
                {
                    CompleteProcessingOfDeviceChange(deviceWithChanges);
                }
            }
        }

        /// <summary>
        /// Event handler called when a context monitor got a new device context.
        /// </summary>
        /// <param name="e">Information about the retrieval and retrieved context</param>
        private void DeviceContextMonitor_ContextRetrieved(object sender, ContextRetrievalEventArgs e)
        {
            DeviceContextMonitor ctxMonitor = sender as DeviceContextMonitor;

            #region Change context monitor: Change it from the unknown list to accessible list
            
            // A context that carries Info reveals the device's real serial, so its monitor is
            // moved out of the unknown list and registered by that serial.
            if (e.Context != null && e.Context.Info != null)
            {
                this.devContextMonitorsLockSlim.EnterUpgradeableReadLock();
                try
                {
                    // If the serial is already mapped, the existing entry is kept and the sender
                    // is not moved out of the unknown list.
                    if (!this.devContextMonitorBySerial.ContainsKey(e.Context.Info.SerialNumber))
                    {
                        this.devContextMonitorsLockSlim.EnterWriteLock();
                        try
                        {
                            this.devContextMonitorBySerial.Add(e.Context.Info.SerialNumber, ctxMonitor);
                            // Entries are removed by serial, so a monitor created with a serial
                            // hint is also removed from the unknown list once that serial is
                            // confirmed.
                            this.unknownDevContextMonitors.RemoveAll((mon => mon.SerialNumber == e.Context.Info.SerialNumber));
                        }
                        finally
                        {
                            this.devContextMonitorsLockSlim.ExitWriteLock();
                        }
                    }
                }
                finally
                {
                    this.devContextMonitorsLockSlim.ExitUpgradeableReadLock();
                }
            }
            #endregion //Change context monitor

            DeviceChangedEventArgs deviceWithChanges;
            // Only a complete context, with all five parts present, can add a device or set its
            // type. A partial or null context just marks the existing device Accessible.
            if (e.Context != null && e.Context.General != null && e.Context.Info != null &&
                e.Context.Settings != null && e.Context.Statistics != null)
            {
                DeviceType deviceType = GetDeviceTypeFromContext(e.Context);
                deviceWithChanges = this.deviceStore.AddOrUpdateDevice( new BasicDeviceInfo(ctxMonitor.SerialNumber, ctxMonitor.Address, deviceType, DeviceDiscoveryState.Accessible, ctxMonitor.Location ), e.Context);
            }
            else
            {
                deviceWithChanges = this.deviceStore.UpdateDevice( ctxMonitor.SerialNumber, DeviceDiscoveryState.Accessible,e.Context);
            }

            // This tells the monitor whether the store applied the retrieval, which is false when
            // nothing changed or the serial is unknown.
            e.RetrievalAccepted = ( deviceWithChanges != null );

            if (deviceWithChanges != null)
            {
                CompleteProcessingOfDeviceChange(deviceWithChanges);
            }
        }

        /// <summary>
        /// Event handler called when a context monitor failed to get a device context. Only an address
        /// that has not given a context yet (as ContactDevice leaves it) counts as a failed contact,
        /// reported once for each ContactDevice call.
        /// </summary>
        private void DeviceContextMonitor_ContactFailed(object sender, EventArgs e)
        {
            DeviceContextMonitor ctxMonitor = sender as DeviceContextMonitor;
            bool isUnknownDevice;
            this.devContextMonitorsLockSlim.EnterWriteLock();
            try
            {
                isUnknownDevice = this.unknownDevContextMonitors.Contains(ctxMonitor) && this.contactFailuresToReport.Remove(ctxMonitor);
            }
            finally
            {
                this.devContextMonitorsLockSlim.ExitWriteLock();
            }
            if (isUnknownDevice)
            {
                this.deviceController.OnContactFailed(ctxMonitor.Address);
            }
        }

        /// <summary>
        /// All changes will have been at least applied to the store, might still be some processing to go though, like
        /// for example getting the MAC address.
        /// </summary>
        private void CompleteProcessingOfDeviceChange(DeviceChangedEventArgs args)
        {
            if (args.Changes.HasFlag(DeviceChanges.Accessibility))
            {
                switch (args.Device.DiscoveryState)
                {
                    case DeviceDiscoveryState.FoundByUpnp:
                    case DeviceDiscoveryState.Accessible:
                        // The MAC lookup runs on a worker task, only once while the address is
                        // still empty, so event dispatch is not blocked.
                        if (string.IsNullOrEmpty(args.Device.MacAddress))
                        {
                            Task.Factory.StartNew(() =>
                            {
                                UpdateMacAddress(args.Device);
                            });
                        }
                        // Devices that are found or accessible are handed to the pinger, which
                        // later raises DeviceLost if the device stops answering.
                        this.devicePinger.AddDevice(args.Device.SerialNumber, args.Device.Address);
                        break;

                    case DeviceDiscoveryState.Lost:
                    case DeviceDiscoveryState.Removed:
                        // this is unexpected since this method is called as part of adding or updating
                        Log.ErrorFormat("CompleteDeviceChangeProcessing: unexpected device state: {0} is {1}",
                            args.Device.SerialNumber, args.Device.DiscoveryState);
                        break;
                }
                // Devices found by UPnP get a context monitor, because this is the only way their
                // context is followed.
                if (args.Device.DiscoveryState == DeviceDiscoveryState.FoundByUpnp)
                {
                    // check if contact monitor need to be created
                    AddDCMonitor(args.Device);
                }
            }
            
            // An addition is reported as a list change. Any other non-empty change is reported as
            // a device change, and a change of None is not reported.
            if (args.BeingAdded)
            {
                this.deviceController.OnDeviceListChanged(args);
            }
            else if (args.Changes != DeviceChanges.None)
            {
                this.deviceController.OnDeviceChanged(args);
            }
        }
#endregion //Event Handlers

#region Device context monitor support
        /// <summary>
        /// Create a new context monitor for the device. Update address if available.
        /// </summary>
        private void AddDCMonitor(CompleteDeviceInfo device)
        {
            DeviceContextMonitor ctxMonitor;
            this.devContextMonitorsLockSlim.EnterUpgradeableReadLock();
            try
            {
                // if context monitor is known, record new address in case it has change (usually after Dhcp lease renewal)
                if (this.devContextMonitorBySerial.TryGetValue(device.SerialNumber, out ctxMonitor))
                {
                    // The address is updated in place so the monitor keeps its history when a
                    // device's IP address changes.
                    ctxMonitor.Address = device.Address;
                }
                // create new monitor if not in unknown list for sure!
                else if(null == this.unknownDevContextMonitors.Find(mon => (Equals(mon.Address, device.Address))))
                {
                    this.devContextMonitorsLockSlim.EnterWriteLock();
                    try
                    {
                        this.devContextMonitorBySerial.Add(device.SerialNumber, new DeviceContextMonitor(device.SerialNumber, device.Address));
                    }
                    finally
                    {
                        this.devContextMonitorsLockSlim.ExitWriteLock();
                    }
                }
            }
            finally
            {
                this.devContextMonitorsLockSlim.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Reset the marks on a device context, still following this particular device.
        /// </summary>
        private void ResetDCMonitor(CompleteDeviceInfo device)
        {
            DeviceContextMonitor ctxMonitor = null;
            // A plain read lock is enough because the lists are not changed here. ResetMarks is
            // called after the lock is released.
            this.devContextMonitorsLockSlim.EnterReadLock();
            try
            {
                if( !this.devContextMonitorBySerial.TryGetValue(device.SerialNumber, out ctxMonitor) )
                {
                    ctxMonitor = this.unknownDevContextMonitors.Find((monitor => monitor.SerialNumber == device.SerialNumber)); 
                }
            }            
            finally
            {
                this.devContextMonitorsLockSlim.ExitReadLock();
            }
            if (null != ctxMonitor)
            {
                ctxMonitor.ResetMarks();
            }
        }

        /// <summary>
        /// Remove the device from the device context monitor list.
        /// </summary>
        /// <param name="device">Device removed from the store.</param>
        private void RemoveDCMonitor(CompleteDeviceInfo device)
        {
            this.devContextMonitorsLockSlim.EnterUpgradeableReadLock();
            try
            {
                if (!string.IsNullOrEmpty(device.SerialNumber))
                {
                    // Attempt to find the context monitor in the unknown list
                    int unknownIndex = this.unknownDevContextMonitors.FindIndex(monitor => monitor.SerialNumber == device.SerialNumber);
                                        
                    // Find the device by serial
                    DeviceContextMonitor deviceCtxMonitor;                                        
                    if (this.devContextMonitorBySerial.TryGetValue(device.SerialNumber, out deviceCtxMonitor))
                    {
                        this.devContextMonitorsLockSlim.EnterWriteLock();
                        try
                        {
                            // The monitor is disposed before its map entry is removed; both steps
                            // happen under the same write lock.
                            deviceCtxMonitor.Dispose();
                            deviceCtxMonitor = null;
                            this.devContextMonitorBySerial.Remove(device.SerialNumber);
                        }
                        finally 
                        {
                            this.devContextMonitorsLockSlim.ExitWriteLock();
                        }
                    }
                    else if (unknownIndex != -1)
                    {
                        // Remove the monitor from unknown list
                        this.devContextMonitorsLockSlim.EnterWriteLock();
                        try
                        {
                            this.unknownDevContextMonitors[unknownIndex].Dispose();
                            this.unknownDevContextMonitors.RemoveAt(unknownIndex);
                        }
                        finally
                        {
                            this.devContextMonitorsLockSlim.ExitWriteLock();
                        }
                    }
                }
                else
                {
                    // No serial, find the monitor with the same address and remove it

                    bool deviceCtxMonitorFound = false;
                    // The foreach loop ends with a break right after the removal, so it never
                    // advances an enumerator over a dictionary that has changed.
                    foreach (var deviceCtxMonitor in this.devContextMonitorBySerial.Values)
                    {
                        if (Equals(deviceCtxMonitor.Address, device.Address))
                        {
                            this.devContextMonitorsLockSlim.EnterWriteLock();
                            try
                            {
                                this.devContextMonitorBySerial.Remove(deviceCtxMonitor.SerialNumber);
                                deviceCtxMonitor.Dispose();
                            }
                            finally
                            {
                                this.devContextMonitorsLockSlim.ExitWriteLock();
                            }
                            deviceCtxMonitorFound = true;
                            break;
                        }
                    }
                    if (!deviceCtxMonitorFound)
                    {
                        DeviceContextMonitor unknownDevCtxMon = this.unknownDevContextMonitors.Find(mon => (Equals(mon.Address, device.Address)));
                        if (null != unknownDevCtxMon)
                        {
                            this.devContextMonitorsLockSlim.EnterWriteLock();
                            try
                            {
                                this.unknownDevContextMonitors.Remove(unknownDevCtxMon);
                                unknownDevCtxMon.Dispose();
                            }
                            finally
                            {
                                this.devContextMonitorsLockSlim.ExitWriteLock();
                            }
                        }
                    }
                }
            }
            finally
            {
                this.devContextMonitorsLockSlim.ExitUpgradeableReadLock();
            }
        }

#endregion //Device context monitor support

        /// <summary>
        /// Free resources.
        /// </summary>
        private void Dispose( bool disposing )
        {
            // Stop is called before Dispose so the discovery services raise no more events into
            // the store that is being torn down.
            if( disposing )
            {
                if( this.upnpMonitor != null )
                {
                    this.upnpMonitor.Stop();
                    this.upnpMonitor.Dispose();
                    this.upnpMonitor = null;
                }
                if( this.devicePinger != null )
                {
                    this.devicePinger.Stop();
                    this.devicePinger.Dispose();
                    this.devicePinger = null;
                }
                // The static events of the context monitors would keep calling this supervisor.
                DeviceContextMonitor.ContextRetrieved -= this.DeviceContextMonitor_ContextRetrieved;
                DeviceContextMonitor.ContactFailed -= this.DeviceContextMonitor_ContactFailed;
                if( this.deviceStore != null )
                {
                    this.deviceStore.Dispose();
                    this.deviceStore = null;
                }
                // The lock is disposed last. Any later call to the monitor methods fails with a
                // null reference.
                if (this.devContextMonitorsLockSlim != null)
                {
                    // The context monitors are disposed first, so that none keeps polling its device.
                    this.devContextMonitorsLockSlim.EnterWriteLock();
                    try
                    {
                        foreach (var deviceCtxMonitor in this.devContextMonitorBySerial.Values)
                        {
                            deviceCtxMonitor.Dispose();
                        }
                        foreach (var unknownDevCtxMon in this.unknownDevContextMonitors)
                        {
                            unknownDevCtxMon.Dispose();
                        }
                    }
                    finally
                    {
                        this.devContextMonitorsLockSlim.ExitWriteLock();
                    }
                    this.devContextMonitorsLockSlim.Dispose();
                    this.devContextMonitorsLockSlim= null;
                }
            }
        }

#endregion //Private Members
    }
}
