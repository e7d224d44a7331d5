/*
 * Finds machine names by walking Windows network domains with NetServerEnum, NetGetDCName and
 * NetQueryDisplayInformation. On each TimerElapsedCallback it filters those names, resolves them
 * to IP addresses and hands the addresses to the pinger. The constructor starts a background
 * enumeration at once; OnEnumerationComplete stores the result in MachineNameList and raises
 * IsEnumerationComplete, and until then TimerElapsedCallback does nothing. FilterMachineNames
 * caches its output in FilteredMachineNames and rebuilds it only when isFiltertingRequired is set,
 * which a new asynchronous enumeration or a new filter delegate does. Both name lists are reached
 * through properties that lock while the reference is read or replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;

namespace ValtaNix.Service
{
    /// <summary>
    /// This class describe the network enumerator.
    /// </summary>
    internal class DnsScanner : Scanner
    {
        #region MemberVariables

        /// <summary>
        /// Delegate member to get the list of devices.
        /// </summary>
        private delegate Collection<string> OnDeviceEnumeration();

        /// <summary>
        /// Holds the list of machine names.
        /// </summary>
        private Collection<string> machineNameList = new Collection<string>();

        /// <summary>
        /// Holds the list of filtered machine names.
        /// </summary>
        private List<string> filteredMachineNames = new List<string>();

        /// <summary>
        /// Member variable to get the list of machine names.
        /// </summary>
        private Collection<string> MachineNameList
        {
            get
            {
                bool lockTaken = false;
                Collection<string> list;
                // The lock object is the SyncRoot of whichever collection the field holds at that
                // moment, and only the reference read is guarded; callers enumerate or change the
                // returned collection without holding the lock.
                object syncRoot = ((ICollection)machineNameList).SyncRoot;
                try
                {
                    // Passing lockTaken lets the finally block call Exit only when the monitor was
                    // really acquired, even if Enter itself is interrupted.
                    Monitor.Enter(syncRoot, ref lockTaken);
                    list = machineNameList;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
                return list;
            }
            set
            {
                bool lockTaken = false;
                // The lock is taken on the outgoing collection's SyncRoot, so a reader and a
                // writer working on the same current list use the same lock object; later calls
                // lock on the new collection's SyncRoot instead.
                object syncRoot = ((ICollection)machineNameList).SyncRoot;
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    machineNameList = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
        }

        /// <summary>
        /// Member variable to get a list of filtered machine names.
        /// </summary>
        private List<string> FilteredMachineNames
        {
            get
            {
                bool lockTaken = false;
                List<string> list;
                // Same pattern as MachineNameList, keyed to the SyncRoot of the filtered list held
                // at the moment.
                object syncRoot = ((ICollection)filteredMachineNames).SyncRoot;
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    list = filteredMachineNames;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
                return list;
            }
            set
            {
                bool lockTaken = false;
                object syncRoot = ((ICollection)filteredMachineNames).SyncRoot;
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    filteredMachineNames = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
        }

        /// <summary>
        /// Handler used to filter the enumerated devices.
        /// </summary>
        private OnDnsScannerFilterDevices onFilterDevicesHandler;

        /// <summary>
        /// Member variable to check if the filtering is required or not.
        /// </summary>
        private bool isFiltertingRequired;

        /// <summary>
        /// Member to hold a device pinger object.
        /// </summary>
        private IDevicePinger pinger;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of the DnsScanner class.
        /// </summary>
        /// <param name="pinger">Device pinger object.</param>
        /// <param name="interval">Interval between each ping.</param>
        /// <param name="filterDelegate">Delegate used to filter the machine names.</param>
        public DnsScanner(IDevicePinger pinger, TimeSpan interval, OnDnsScannerFilterDevices filterDelegate)
            : base(interval)
        {
            // A default TimeSpan is zero, so a zero interval is rejected along with a null pinger
            // or filter; base(interval) has already run by the time this check throws.
            if ((pinger == null) || (filterDelegate == null) || (interval.Equals(new TimeSpan())))
            {
                throw new ArgumentException("Cannot initialize a DnsScanner object instance with uninitialized parameters");
            }
            // This makes the first TimerElapsedCallback after enumeration build the filtered list
            // before anything is pinged.
            isFiltertingRequired = true;
            this.pinger = pinger;
            FilterDelegate = filterDelegate;
            // Enumeration starts before the constructor returns, on a thread-pool thread through
            // BeginInvoke, so IsEnumerationComplete may still be false when the first
            // TimerElapsedCallback runs.
            AsyncEnumerateDevices();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Property to get or set the filter delegate.
        /// </summary>
        public OnDnsScannerFilterDevices FilterDelegate
        {
            get
            {
                return onFilterDevicesHandler;
            }
            set
            {
                // Replacing the filter marks the cached filtered list stale, so the next completed
                // tick re-runs the new delegate over MachineNameList.
                isFiltertingRequired = true;
                onFilterDevicesHandler = value;
            }
        }

        /// <summary>
        /// Indicates if the network enumeration is complete.
        /// </summary>
        public bool IsEnumerationComplete
        {
            // Set false when an enumeration starts and true once its result is stored;
            // TimerElapsedCallback uses it to skip ticks while names are still being gathered.
            get;
            private set;
        }
        #endregion

        #region StaticPublicMethods

        /// <summary>
        /// Get the list of machine names. 
        /// </summary>
        /// <returns>A collection of server names.</returns>
        public static Collection<string> GetServerList()
        {
            // These two counts drive the outer do-while: the call repeats while fewer entries were
            // read than reported and the last read was not empty, so a call returning zero entries
            // ends the loop.
            int entriesRead = 0;
            int totalEntries = 0;
            Collection<string> machineNameList = new Collection<string>();
            do
            {
                IntPtr buffer = IntPtr.Zero;
                NativeMethods.SERVER_INFO_101 serverInfo;
                NativeMethods.NET_API_STATUS  status = NativeMethods.NET_API_STATUS.NERR_Success;
                // With SV_TYPE_DOMAIN_ENUM each returned SERVER_INFO_101 entry names a domain
                // rather than a machine; processing depends only on entriesRead.
                NativeMethods.NET_API_STATUS  queryStatus = NativeMethods.NetServerEnum(
                                        null, 101, out buffer, -1, out entriesRead,
                                        out totalEntries, NativeMethods.SV_101_TYPES.SV_TYPE_DOMAIN_ENUM, null,
                                        IntPtr.Zero);
                if (entriesRead > 0)
                {
                    IntPtr iter = buffer;
                    for (int i = 0; i < entriesRead; i++)
                    {
                        serverInfo = (NativeMethods.SERVER_INFO_101)Marshal.PtrToStructure(iter, typeof(NativeMethods.SERVER_INFO_101));
                        // The buffer is an array of SERVER_INFO_101 records, so the pointer steps
                        // by the marshalled record size; entry i sits at buffer + i ×
                        // Marshal.SizeOf(serverInfo).
                        iter = (IntPtr)((long)iter + Marshal.SizeOf(serverInfo));
                        IntPtr tempBuffer = IntPtr.Zero;

                        // A domain controller is looked up for each domain; domains whose lookup
                        // fails are skipped and add no names.
                        NativeMethods.NET_API_STATUS dcstatus = NativeMethods.NetGetDCName(null, serverInfo.Sv101Name, out tempBuffer);

                        if (dcstatus == NativeMethods.NET_API_STATUS.NERR_Success)
                        {
                            // PtrToStringAuto copies the controller name into a managed string,
                            // which then names the server queried for machine accounts.
                            string domainControllerName = Marshal.PtrToStringAuto(tempBuffer);
                            uint entriesRead2 = 0;
                            uint totalEntries2 = 0;
                            IntPtr tempBuffer2;
                            tempBuffer2 = IntPtr.Zero;
                            NativeMethods.NET_API_STATUS qstatus;
                            do
                            {
                                // Level 2 yields NET_DISPLAY_MACHINE records. totalEntries2 serves
                                // as the resume index: 0 on the first call, then the last record's
                                // Usri2NextIndex, so each batch continues where the previous one
                                // ended.
                                qstatus = NativeMethods.NetQueryDisplayInformation(domainControllerName, 2, totalEntries2, 100,
                                                                       uint.MaxValue, out entriesRead2, out tempBuffer2);
                                // ERROR_MORE_DATA still delivers a batch, so both codes are read;
                                // any other status adds nothing and ends the inner loop.
                                if (qstatus == NativeMethods.NET_API_STATUS.NERR_Success ||
                                    qstatus == NativeMethods.NET_API_STATUS.ERROR_MORE_DATA)
                                {
                                    IntPtr tempIter2 = tempBuffer2;
                                    for (long j = 0; j < entriesRead2; j++)
                                    {
                                        NativeMethods.NET_DISPLAY_MACHINE displayMachine = (NativeMethods.NET_DISPLAY_MACHINE)Marshal.PtrToStructure(tempIter2, typeof(NativeMethods.NET_DISPLAY_MACHINE));
                                        string machineName = Marshal.PtrToStringAuto(displayMachine.Usri2Name);

                                        tempIter2 = (IntPtr)((long)tempIter2 + Marshal.SizeOf(displayMachine));

                                        // Each record overwrites the resume index, so after the
                                        // batch it holds the last record's value; if the final
                                        // record reports 57, the next call starts at index 57.
                                        totalEntries2 = (uint)displayMachine.Usri2NextIndex;
                                        machineNameList.Add(machineName);
                                    }
                                    // The batch buffer is released only after every name in it has
                                    // been copied into a managed string.
                                    status = (NativeMethods.NET_API_STATUS)NativeMethods.NetApiBufferFree(tempBuffer2);
                                }
                            }
                            while (qstatus == NativeMethods.NET_API_STATUS.ERROR_MORE_DATA);
                        }
                    }
                }
                // The domain buffer is released after all its domains are processed, including
                // when entriesRead is 0.
                status =(NativeMethods.NET_API_STATUS)NativeMethods.NetApiBufferFree(buffer);
            }while (entriesRead < totalEntries && entriesRead != 0);
           
            // Names from all domains are appended without de-duplication, so a machine reported
            // twice appears twice.
            return machineNameList;
        }


        /// <summary>
        /// Description: Retrieve list servers of given server type.
        /// </summary>
        /// <returns>List of servers matching server type.</returns>
        /// 
        public static Collection<string> GetServerList(NativeMethods.SV_101_TYPES serverType)
        {
            // Unlike the parameterless overload, this asks NetServerEnum directly for servers of
            // serverType within each enumerated domain instead of querying domain controllers.
            int entriesRead = 0;
            int totalEntries = 0;
            int entriesRead2 = 0;
            int totalEntries2 = 0;
            NativeMethods.NET_API_STATUS status = NativeMethods.NET_API_STATUS.NERR_Success;
            Collection<string> machineNameList = new Collection<string>();
            do
            {

                IntPtr buffer = IntPtr.Zero;
                NativeMethods.SERVER_INFO_101 serverInfo;
                NativeMethods.NET_API_STATUS queryStatus = NativeMethods.NetServerEnum(
                                        null, 101, out buffer, -1, out entriesRead,
                                        out totalEntries, NativeMethods.SV_101_TYPES.SV_TYPE_DOMAIN_ENUM, null,
                                        IntPtr.Zero);
                if (entriesRead > 0)
                {
                    //Loop through the Structure Array
                    IntPtr iter = buffer;

                    for (int i = 0; i < entriesRead; i++)
                    {
                        serverInfo = (NativeMethods.SERVER_INFO_101)Marshal.PtrToStructure(iter, typeof(NativeMethods.SERVER_INFO_101));
                        iter = (IntPtr)((long)iter + Marshal.SizeOf(serverInfo));
                        // The inner loop repeats the per-domain query on the same terms as the
                        // outer one: until all reported servers are read or a call returns none.
                        do
                        {
                            IntPtr buffer2 = IntPtr.Zero;
                            NativeMethods.SERVER_INFO_101 serverInfo2;

                            // Passing the domain name narrows the listing to servers of serverType
                            // in that domain.
                            NativeMethods.NET_API_STATUS queryStatus2 = NativeMethods.NetServerEnum(
                                               null, 101, out buffer2, -1, out entriesRead2,
                                               out totalEntries2, serverType, serverInfo.Sv101Name,
                                               IntPtr.Zero);
                            if (entriesRead2 > 0)
                            {
                                //Loop through the Structure Array
                                IntPtr iter2 = buffer2;

                                for (int j = 0; j < entriesRead2; j++)
                                {
                                    serverInfo2 = (NativeMethods.SERVER_INFO_101)Marshal.PtrToStructure(iter2, typeof(NativeMethods.SERVER_INFO_101));
                                    iter2 = (IntPtr)((long)iter2 + Marshal.SizeOf(serverInfo2));
                                    machineNameList.Add(serverInfo2.Sv101Name);
                                }
                            }
                            // Each per-domain buffer is released before the next query, so buffers
                            // do not pile up across domains.
                            status = (NativeMethods.NET_API_STATUS)NativeMethods.NetApiBufferFree(buffer2);
                        } while (entriesRead2 < totalEntries2 && entriesRead2 != 0);
                    }
                }
                status = (NativeMethods.NET_API_STATUS)NativeMethods.NetApiBufferFree(buffer);
            } while (entriesRead < totalEntries && entriesRead != 0);
            return machineNameList;
        }

        /// <summary>
        /// This method translate names to IP Address.
        /// </summary>
        /// <param name="machineNames">Array of machine names.</param>
        /// <returns>Read only collection of IP Address.</returns>
        public static ReadOnlyCollection<IPAddress> MachineNamesToIPAddresses(string[] machineNames)
        {
            List<IPAddress> machineIPAddressList = new List<IPAddress>();

            foreach (string machineName in machineNames)
            {
                // Names the resolver rejects or cannot resolve are skipped rather than ending the
                // batch; for {"a", "missing"} only the addresses of "a" are returned.
                try
                {
                    // GetHostAddresses may return several addresses per name, IPv4 and IPv6 alike,
                    // and all are kept in input order.
                    machineIPAddressList.AddRange(Dns.GetHostAddresses(machineName));
                }
                catch (ArgumentNullException)
                {
                    continue;
                }
                catch (ArgumentOutOfRangeException)
                {
                    continue;
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ArgumentException)
                {
                    continue;
                }
            }

            // An empty input array gives an empty read-only collection.
            return new ReadOnlyCollection<IPAddress>(machineIPAddressList);
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Perform and start an asynchronous enumeration of devices.
        /// </summary>
        public void AsyncEnumerateDevices()
        {
            // The flag is cleared first, so TimerElapsedCallback stops pinging names until the new
            // result arrives.
            IsEnumerationComplete = false;
            OnDeviceEnumeration devices = new OnDeviceEnumeration(GetServerList);
            // OnEnumerationComplete is the completion callback; no state object is passed because
            // the delegate is recovered from the AsyncResult.
            devices.BeginInvoke(OnEnumerationComplete, null);
        }

        /// <summary>
        /// Perform a network enumeration.
        /// </summary>
        public void EnumerateDevices()
        {
            IsEnumerationComplete = false;
            // This runs on the calling thread and blocks until it returns. Unlike
            // OnEnumerationComplete, it leaves isFiltertingRequired as it was, so the cached
            // filtered list is reused unless something else marked it stale.
            MachineNameList = GetServerList();
            IsEnumerationComplete = true;
        }
        #endregion

        #region ProtectedMethods

        /// <summary>
        /// Callback to pings the devices from the filtered list if the enumaration is complete.
        /// </summary>
        protected override void TimerElapsedCallback()
        {
            // Ticks that arrive while enumeration is running do nothing and do not signal
            // ScanningDoneEvent.
            if (IsEnumerationComplete)
            {
                FilterMachineNames();
                // Filtered names are resolved again on every tick, so address changes between
                // ticks are picked up without re-enumerating.
                pinger.PingUpnpDevices(MachineNamesToIPAddresses(FilteredMachineNames.ToArray()));
                // The event is signalled only after the pinger call has returned.
                ScanningDoneEvent.Set();
            }
        }
        #endregion

        #region PrivateMethods

        /// <summary>
        /// Callback after the enumeration is completed.
        /// </summary>
        /// <param name="iar">AsyncResult to be ended.</param>
        private void OnEnumerationComplete(IAsyncResult iar)
        {
            // A delegate's BeginInvoke returns an AsyncResult, whose AsyncDelegate is the
            // OnDeviceEnumeration instance that was started.
            AsyncResult result = (AsyncResult)iar;
            OnDeviceEnumeration deviceScanner = (OnDeviceEnumeration)result.AsyncDelegate;
            // EndInvoke returns GetServerList's collection or rethrows its exception; in that case
            // the flags below are not set and IsEnumerationComplete stays false.
            MachineNameList = deviceScanner.EndInvoke(iar);
            isFiltertingRequired = true;
            // The list is stored and marked for filtering before this flag turns true, so a tick
            // that sees the flag always filters the new names.
            IsEnumerationComplete = true;
        }

        /// <summary>
        /// This method filter machine names that are already in list.
        /// </summary>
        private void FilterMachineNames()
        {
            // Only the percent sign is trimmed, from both ends; "%HOST%" becomes "HOST", while
            // "HO%ST" is unchanged.
            string trimChars = "%";

            // When nothing changed since the last build, the previous filtered list is reused as
            // it is.
            if (isFiltertingRequired)
            {
                // A new list is assigned rather than the old one cleared, so a caller still
                // holding the previous list does not see it change.
                FilteredMachineNames = new List<string>();
                foreach (string fetchedHost in MachineNameList)
                {
                    // The delegate sees the untrimmed name; only names it accepts are trimmed and
                    // kept, and duplicates stay if accepted each time.
                    if (FilterDelegate(fetchedHost))
                    {
                        FilteredMachineNames.Add(fetchedHost.Trim(trimChars.ToCharArray()));
                    }
                }
                // Later ticks skip filtering until a new asynchronous enumeration or filter
                // assignment sets the flag again.
                isFiltertingRequired = false;
            }
          }
        #endregion
    }
}
