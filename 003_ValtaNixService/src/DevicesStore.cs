namespace ValtaNix.Service {
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Threading;
	using System.Timers;
	using Garvevik.Types;
	using Matrox.Utilities;
	using log4net;
	using AutoMapper;
	using ValtaNix.Service.Properties;
	using Timer = System.Timers.Timer;

	/// <summary>
	/// This store contains all discovered or known MAS Appliances
	/// </summary>
	/// <threadsafety>
	///		<para>The read methods of a DeviceStore instance are safe for multithreaded operations</para>
	///		<para>The write methods of a DeviceStore instance are not safe for multithreaded operations</para>
	///		<para>A specific per-device lock acquired in every write method of the instance CompleteDeviceInfo returned by <see cref="DeviceList"/></para>	
	/// </threadsafety>
	internal class DevicesStore : IDisposable {

		/// <summary>
		/// log
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(typeof(DevicesStore));
		/// <summary>
		/// Diagnostic statistics are stored 1 minute in a fixed queue 
		/// </summary>
		private const int StatsCapacity = 60;
		/// <summary>
		/// Timer to backup device table
		/// </summary>
		private Timer persistStoreTimer;
		/// <summary>
		/// Has been disposed
		/// <para>false</para>
		/// <para>true</para>
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Double-buffer critical section mgr
		/// </summary>
		private ReaderWriterLockSlim devicesLockSlim = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
		/// <summary>
		/// The list of Known and/or Discovered Devices in store
		/// </summary>
		private Dictionary<string, CompleteDeviceInfo> devices = new Dictionary<string, CompleteDeviceInfo>();
		/// <summary>
		/// Double-buffer critical section mgr
		/// </summary>
		private ReaderWriterLockSlim statisticsLockSlim = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
		/// <summary>
		/// Diagnostic statistics are stored in a fixed queue
		/// </summary>
		private Dictionary<string, FixedQueue<DeviceStatistics>> statistics = new Dictionary<string, FixedQueue<DeviceStatistics>>();

		/// <summary>
		/// Instantiate an empty instance of the store
		/// </summary>
		public DevicesStore () {
			// The interval is read from settings in milliseconds. System.Timers.Timer raises
			// Elapsed on a thread-pool thread, so SaveDeviceStore can run at the same time as
			// store writes. It takes only the devices read lock.
			this.persistStoreTimer = new Timer(Settings.Default.SaveDeviceStoreInterval);
			this.persistStoreTimer.Elapsed += this.SaveDeviceStore;
			this.persistStoreTimer.Enabled = true;
			this.persistStoreTimer.Start();
		}

		/// <summary>
		/// Preload the store from a list of KnwonDevice
		/// </summary>
		/// <param name="knownDevices"></param>
		public DevicesStore(KnownDeviceArray knownDevices)
			: this() {
			// load store with known devices
			if (knownDevices != null && knownDevices.Devices != null) {
				foreach (var knownDevice in knownDevices.Devices) {
					IPAddress address;
					if (IPAddress.TryParse(knownDevice.Address, out address)) {
						// Devices loaded from the saved list always start as Lost. They become
						// Accessible only when discovery reports them again. Entries whose address
						// does not parse as an IP address are skipped without a log.
						CompleteDeviceInfo device = new CompleteDeviceInfo(knownDevice.SerialNumber, address, knownDevice.DeviceType, DeviceDiscoveryState.Lost, knownDevice.Location, null);
						device.MacAddress = knownDevice.MacAddress;
						// Dictionary.Add throws on a duplicate key, so a saved list holding the
						// same serial number twice makes this constructor throw.
						this.devices.Add(device.SerialNumber, device);
					}
				}
			}
		}

		/// <summary>
		/// Return a 'snapshot' in time of the device store list
		/// <para>This method is multi-thread safe</para>
		/// </summary>
		/// <returns>
		/// A copy of every device in the store
		/// </returns>
		public ICollection<CompleteDeviceInfo> DeviceList {
			get {
				this.devicesLockSlim.EnterReadLock();
				try {
					// The array is sized while the read lock is held. No writer can change Count
					// until the lock is released, so index never passes the array length.
					var list = new CompleteDeviceInfo[this.devices.Count];
					int index = 0;
					foreach (var device in this.devices.Values) {

						// Each device is copied under its own lock, so a snapshot never mixes
						// fields from before and after a concurrent update of that device.
						lock (device.SyncLock) {
							list[index++] = new CompleteDeviceInfo(device);
						}
					}
					return list;
				} finally {
					this.devicesLockSlim.ExitReadLock();
				}
			}
		}

		/// <summary>
		/// Returns the number of devices in the store
		/// <para>This method is multi-thread safe</para>
		/// </summary>
		public int DeviceCount {
			get {
				this.devicesLockSlim.EnterReadLock();
				try {
					return this.devices.Count;
				} finally {
					this.devicesLockSlim.ExitReadLock();
				}
			}
		}

		/// <summary>
		/// Updates a device in the store from fields set in a BasicDeviceInformation. If the device doesn't
		/// exist, it is added to the store from fields set in basicInfo.
		/// </summary>
		/// <param name="basicInfo">The basic device information</param>
		/// <param name="context">The device context</param>
		/// <returns>
		///		<para>The changes made to the device</para>
		///		<para>Null is returned when nothing has changed or the device doesn't exist</para>
		/// </returns>
		/// <remarks>
		///		<para>Thread-safe, on a per-device basis</para>
		/// </remarks>
		public DeviceChangedEventArgs AddOrUpdateDevice(BasicDeviceInfo basicInfo, ContextData context) {
			if (basicInfo == null) {
				Log.Warn("AddOrUpdateDevice: passed-in BasicDeviceInfo is null");
				return null;
			}

			// look for device in store
			var deviceAdded = false;
			CompleteDeviceInfo deviceInStore = null;
			FixedQueue<DeviceStatistics> statisticsInStore = null;
			// Only one thread at a time can hold the upgradeable lock. This makes lookup-then-add
			// atomic, so two callers reporting the same new serial cannot both add it. Plain
			// readers are not blocked.
			this.devicesLockSlim.EnterUpgradeableReadLock();
			try {
				this.devices.TryGetValue(basicInfo.SerialNumber, out deviceInStore);

				// if not found (new device)
				if (deviceInStore == null) {
					// A new device is accepted only in two cases: Lost or found by UPnP with no
					// context, or Accessible with General, Info and Settings all present. Any other
					// combination returns null and leaves both dictionaries untouched.
					if (((basicInfo.DiscoveryState == DeviceDiscoveryState.Lost || basicInfo.DiscoveryState == DeviceDiscoveryState.FoundByUpnp) && context == null)
						|| (basicInfo.DiscoveryState == DeviceDiscoveryState.Accessible && context != null && context.General != null && context.Info != null && context.Settings != null)) {
						// update the device list
						deviceInStore = new CompleteDeviceInfo(basicInfo, null);
						deviceInStore.DeviceType = basicInfo.DeviceType;

						// make it Lost if its Accessible
						if (deviceInStore.DiscoveryState == DeviceDiscoveryState.Accessible) {
							// A new device is stored as Lost at first. UpdateDevice below then
							// sets it to the reported state under the device lock, in the same
							// step that applies the context.
							deviceInStore.DiscoveryState = DeviceDiscoveryState.Lost;
						}
						this.devicesLockSlim.EnterWriteLock();
						try {
							// Entering the write lock while holding the upgradeable lock is the
							// upgrade path that NoRecursion permits.
							this.devices.Add(basicInfo.SerialNumber, deviceInStore);
							deviceAdded = true;
						} finally {
							this.devicesLockSlim.ExitWriteLock();
						}
					} else {
						Log.WarnFormat("[Discovery] AddOrUpdateDevice: device SN<{0}> is new but has incomplete context - device not added at all!", basicInfo.SerialNumber);
						return null;
					}
				}
			} finally {
				this.devicesLockSlim.ExitUpgradeableReadLock();
			}

			// create statistics queue
			this.statisticsLockSlim.EnterUpgradeableReadLock();
			// look for statistics in store
			try {
				// A queue is created whenever one is missing for this serial. Without it,
				// UpdateDevice returns null and the device is never updated.
				this.statistics.TryGetValue(basicInfo.SerialNumber, out statisticsInStore);

				// if statistics not found
				if (statisticsInStore == null) {
					statisticsInStore = new FixedQueue<DeviceStatistics>(StatsCapacity);
					this.statisticsLockSlim.EnterWriteLock();
					try {
						this.statistics.Add(basicInfo.SerialNumber, statisticsInStore);
					} finally {
						this.statisticsLockSlim.ExitWriteLock();
					}
				}
			} finally {
				this.statisticsLockSlim.ExitUpgradeableReadLock();
			}

			// update address and location 
			lock (deviceInStore.SyncLock)
			{
				// Address and location always take the latest reported values. They add no change
				// flag, so a move alone is not reported.
				deviceInStore.Address = basicInfo.Address;
				deviceInStore.Location = basicInfo.Location;

			}

			return UpdateDevice(deviceInStore, statisticsInStore, basicInfo.DiscoveryState, context, deviceAdded);
		}

		/// <summary>
		/// Updates the state and/or context of a device in the store.
		/// </summary>
		/// <param name="serialNumber">The device id</param>
		/// <param name="state">The device discovery state</param>
		/// <param name="context">The device context</param>
		/// <returns>
		///		<para>The changes made to the device</para>
		///		<para>Null is returned when nothing has changed or the device doesn't exist</para>
		/// </returns>
		/// <remarks>
		///		<para>Thread-safe, on a per-device basis</para>
		/// </remarks>
		public DeviceChangedEventArgs UpdateDevice(string serialNumber, DeviceDiscoveryState state, ContextData context) {
			CompleteDeviceInfo deviceInStore = null;
			FixedQueue<DeviceStatistics> statisticsInStore = null;
			// The two lookups use separate locks. If the device is removed between them, either
			// result can be null, and UpdateDevice then returns null.
			this.devicesLockSlim.EnterReadLock();
			try {
				this.devices.TryGetValue(serialNumber, out deviceInStore);
			} finally {
				this.devicesLockSlim.ExitReadLock();
			}

			this.statisticsLockSlim.EnterReadLock();
			try {
				this.statistics.TryGetValue(serialNumber, out statisticsInStore);
			} finally {
				this.statisticsLockSlim.ExitReadLock();
			}
			return UpdateDevice(deviceInStore, statisticsInStore, state, context, false);
		}

		/// <summary>
		/// Changes the state of a device
		/// </summary>
		/// <param name="serialNumber">The device id</param>
		/// <param name="newState">The new state</param>
		/// <returns><see cref="CompleteDeviceInfo"/> if the state changed</returns>
		/// <remarks>
		///		<para>Note that a new DiscoveryState can be forced even if the device is in a different subnet</para>
		///		<para>Thread-safe, on a per-device basis</para>
		/// </remarks>
		public CompleteDeviceInfo UpdateDeviceDiscoveryState(string serialNumber, DeviceDiscoveryState newState) {
			var stateChange = false;
			CompleteDeviceInfo deviceInStore = null;
			this.devicesLockSlim.EnterReadLock();
			try {
				this.devices.TryGetValue(serialNumber, out deviceInStore);
			} finally {
				this.devicesLockSlim.ExitReadLock();
			}
			if (deviceInStore != null) {
				lock (deviceInStore.SyncLock) {
					if (deviceInStore.DiscoveryState != newState) {
						deviceInStore.DiscoveryState = newState;
						stateChange = true;
					}
				}
			}
			// This returns the live instance from the store, not a copy. Callers that read it
			// should hold its SyncLock.
			return stateChange ? deviceInStore : null;
		}

		/// <summary>
		/// Remove a device from the store if it has a state of Lost or if it is in a different subnet
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <returns>Device info of original content or null if Device wasn't removed</returns>
		public CompleteDeviceInfo RemoveDevice(string serialNumber) {
			// only remove device if its discovery state is 'Lost' or it is in a different subnet
			CompleteDeviceInfo deviceInStore = null;
			var removed = false;
			// The write lock is taken before the device lock, in the order DeviceList takes them.
			this.devicesLockSlim.EnterWriteLock();
			try {
				this.devices.TryGetValue(serialNumber, out deviceInStore);
				if (deviceInStore != null) {
					lock (deviceInStore.SyncLock) {
						if (deviceInStore.Location == DeviceLocation.InDifferentSubnet || deviceInStore.DiscoveryState == DeviceDiscoveryState.Lost) {
							this.devices.Remove(serialNumber);
							this.statisticsLockSlim.EnterWriteLock();
							try {
								this.statistics.Remove(serialNumber);
							} finally {
								this.statisticsLockSlim.ExitWriteLock();
							}
							// The entry is already gone from both dictionaries. The state is set
							// on the detached instance so the caller can report it as removed.
							deviceInStore.DiscoveryState = DeviceDiscoveryState.Removed;
							removed = true;
						}
					}
				}
			} finally {
				this.devicesLockSlim.ExitWriteLock();
			}
			return removed ? deviceInStore : null;
		}

		/// <summary>
		/// Disposes the instance
		/// </summary>
		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Updates a device from fields set in context.
		/// </summary>
		/// <param name="deviceInStore">The device instance in the store to be updated. If null, null is returned</param>
		/// <param name="statisticsInStore">The statistics instance in the store to be updated. If null, null is returned</param>
		/// <param name="state"></param>
		/// <param name="context">The device context</param>
		/// <param name="deviceAdded">A change is signaled even if Mark didn't changed</param>
		/// <returns>
		///		<para>The changes made to the device</para>
		///		<para>Null is returned when nothing has changed or the device doesn't exist</para>
		/// </returns>
		/// <remarks>
		///		<para>Thread-safe, on a per-device basis</para>
		/// </remarks>
		private static DeviceChangedEventArgs UpdateDevice(CompleteDeviceInfo deviceInStore, FixedQueue<DeviceStatistics> statisticsInStore, DeviceDiscoveryState state, 
			ContextData context, bool deviceAdded) {
			// update the local device info from the context
			if (deviceInStore == null || statisticsInStore == null) {
				return null;
			}

			var deviceChanges = DeviceChanges.None;
			DeviceStatistics[] stats = null;
			SystemTime signalTime = null;

			lock (deviceInStore.SyncLock) {
				// check if device has been added or its state has changed
				if (deviceAdded || deviceInStore.DiscoveryState != state) {
					deviceChanges |= DeviceChanges.Accessibility;
					deviceInStore.DiscoveryState = state;
				}

				// see if context is valid
				if (context != null && context.General != null) {
					// always signal a device time change
					if (context.General.Time != null) {
						// The time is signaled on every context that carries one, with no
						// comparison to a previous value.
						signalTime = context.General.Time;
						deviceChanges |= DeviceChanges.DeviceTime;
					}

					// see if context was at all initialized in store
					if (deviceInStore.General == null) {
						deviceInStore.General = context.General;
						deviceInStore.Info = context.Info;
						deviceInStore.Settings = context.Settings;

						// signal that the device has changed
						deviceChanges |= DeviceChanges.Information | DeviceChanges.Settings;

						lock (statisticsInStore.SyncLock) {
							// get all old stats from store only if we're initializing context
							if (context.Statistics != null) {
								deviceChanges |= DeviceChanges.Statistics;
								stats = context.Statistics;
								foreach (var statistics in context.Statistics) {
									if (statistics != null) {
										statisticsInStore.Enqueue(statistics);
									}
								}
							}
						}
					} else {
						// Marks are compared against the stored General. Example: stored BootMark
						// 3, incoming 4 means the device rebooted, and every present section is
						// taken regardless of its own mark. If both BootMarks are 3, with InfoMark
						// 6 stored and 7 incoming, only Info is replaced. If the incoming BootMark
						// is lower, no section is taken, but General is still overwritten below.
						var isRebooted = deviceInStore.General.BootMark < context.General.BootMark;
						var hasRobootMarkChangedButRemainsInSession = deviceInStore.General.BootMark == context.General.BootMark;

						// see if we got any new context by comparing marks
						if (context.Info != null) {
							// device info marks like general mark are incremented on firmware update only, which corresponds to store mark initialization
							if (isRebooted || (hasRobootMarkChangedButRemainsInSession && context.General.InfoMark > deviceInStore.General.InfoMark)) {
								deviceInStore.Info = context.Info;
								deviceChanges |= DeviceChanges.Information;
							}
						}

						if (context.Settings != null) {
							if (isRebooted || (hasRobootMarkChangedButRemainsInSession && context.General.SettingsMark > deviceInStore.General.SettingsMark)) {
								deviceInStore.Settings = context.Settings;
								deviceChanges |= DeviceChanges.Settings;
							}
						}

						if (context.Statistics != null) {
							if (isRebooted || (hasRobootMarkChangedButRemainsInSession && context.General.StatisticsMark > deviceInStore.General.StatisticsMark)) {
								lock (statisticsInStore.SyncLock) {
									// get only new stats from store
									if (context.Statistics != null) {
										deviceChanges |= DeviceChanges.Statistics;
										stats = context.Statistics;
										foreach (var statistics in context.Statistics) {
											if (statistics != null) {
												statisticsInStore.Enqueue(statistics);
											}
										}
									}
								}
							}
						}
						// Only a flag is raised here. No user account data is kept in the store.
						if (isRebooted || (hasRobootMarkChangedButRemainsInSession && context.General.UserAccountMark > deviceInStore.General.UserAccountMark)) {
							deviceChanges |= DeviceChanges.UserAccount;
						}
						// General must be replaced last, because every comparison above reads the
						// stored marks.
						deviceInStore.General = context.General;
					}
				} 
			}
			// Null means no change and no addition, so callers can skip raising an event.
			return (deviceAdded || deviceChanges != DeviceChanges.None) ? new DeviceChangedEventArgs(deviceInStore.SerialNumber, deviceInStore, stats, deviceChanges, deviceAdded, signalTime) : null;
		}

		/// <summary>
		/// Disposes the instance
		/// </summary>
		/// <param name="disposing">
		/// <para>true - release all managed resources in addition to all unmanaged resources</para>
		/// <para>false - release only all unmanaged resources</para>
		/// </param>
		/// <remarks>
		/// <para>Safe to call multiple times</para>
		/// <para>If we exit with an exception, all resources should be disposed but the object should still be seen as non-disposed</para>
		/// <para>This method was inspired from the one recommended in the MSDN documentation for Object.Dispose (http://msdn.microsoft.com/en-us/library/b1yfkh5e(en-US,VS.80).aspx)</para>
		/// </remarks>
		private void Dispose(bool disposing) {
			// The flag makes repeated calls do nothing. Fields are set to null after disposing so
			// they are not disposed twice.
			if (!this.disposed) {
				if (disposing) {
					if (this.persistStoreTimer != null) {
						this.persistStoreTimer.Dispose();
						this.persistStoreTimer = null;
					}

					if (this.devicesLockSlim != null) {
						this.devicesLockSlim.Dispose();
						this.devicesLockSlim = null;
					}

					if (this.statisticsLockSlim != null) {
						this.statisticsLockSlim.Dispose();
						this.statisticsLockSlim = null;
					}
				}
				this.disposed = true;
			}
		}

		internal void SaveDeviceStore(object sender, ElapsedEventArgs e) {
			// load local ref collection
			this.devicesLockSlim.EnterReadLock();
			CompleteDeviceInfo[] knownDevices;
			try {
				knownDevices = new CompleteDeviceInfo[this.devices.Count];
				this.devices.Values.CopyTo(knownDevices, 0);
			} finally {
				this.devicesLockSlim.ExitReadLock();
			}

			// serialize as KnownDevice array
			KnownDeviceArray outputKnownDevices = new KnownDeviceArray(knownDevices);
			outputKnownDevices.Save();
		}
	}
}
