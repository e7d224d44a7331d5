/*
 * Watches devices by ICMP ping and raises DeviceLost when one stops answering. A threading timer
 * ticks every 1.5 s. On each tick it copies the entries, counts skipped ticks for each idle one,
 * and sends an async ping once more than two ticks have passed. OnPingCompleted clears the
 * in-progress flag and resets both counters on success. On the second failed ping in a row it
 * raises DeviceLost. Entries come from the store at construction or from AddDevice, and leave
 * through RemoveDevice or Dispose. Each entry is locked while its state is read or changed, and
 * nothing is pinged until Start is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using log4net;

namespace ValtaNix.Service
{
    internal class DevicePinger : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (DevicePinger));

        /// <summary>
        /// Tick period. It is also the retry spacing after a failure, since TimerSkipCount then
        /// stays above its limit and every idle tick sends.
        /// </summary>
        private const int TimerInterval = 1500; //ms
        
        /// <summary>
        /// Number of failed pings in a row before DeviceLost. The event fires only when RetryCount
        /// equals this value, so it fires once per outage until a success resets the count.
        /// </summary>
        private const int RetryMaxCount = 2;
        /// <summary>
        /// Ticks skipped after a success; the third tick sends, so a healthy device is pinged about
        /// every 4.5 s.
        /// </summary>
        private const int TimerSkipMaxCount = 2;

        /// <summary>
        /// Reply timeout passed to SendAsync. It is longer than a tick, so a tick can find the ping
        /// still in progress and pass over that entry.
        /// </summary>
        private const int PingResponseMaxDelay = 2000; //ms

        private Timer timer;
        private readonly Dictionary<string, PingEntry> pingEntriesBySerial = new Dictionary<string, PingEntry>();

        /// <summary>
        /// Guards only the dictionary; each PingEntry is locked on its own for its counters and
        /// Ping.
        /// </summary>
        private readonly object pingEntriesBySerialLock = new object();

        private readonly object timerSyncLock = new object();

        public DevicePinger(DevicesStore store)
        {            
            // The timer is created stopped, with infinite due time and period.
            lock(timerSyncLock)
                timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
            
            lock (pingEntriesBySerialLock)
            {
                // Only Discoverable or Accessible devices are watched, and a serial seen twice
                // keeps its first address.
                foreach (var dev in store.DeviceList)
                {
                    if (dev.DiscoveryState == DeviceDiscoveryState.Discoverable ||
                        dev.DiscoveryState == DeviceDiscoveryState.Accessible)
                    {
                        var serial = dev.SerialNumber;
                        if (!pingEntriesBySerial.ContainsKey(serial))
                        {
                            var pe = new PingEntry(serial, dev.Address);
                            pe.Ping.PingCompleted += OnPingCompleted;
                            pingEntriesBySerial.Add(serial, pe);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised on the thread completing the ping, while that entry's lock is held.
        /// </summary>
        public event EventHandler<DeviceSerialEventArgs> DeviceLost;
        
        public void Dispose()
        {
            Dispose(true);
        }

        public void Start()
        {
            lock (timerSyncLock)
            {
                // The timer is null after Dispose, so Start and Stop then do nothing.
                if (timer != null)
                    timer.Change(TimerInterval, TimerInterval);
            }
        }

        public void Stop()
        {
            lock (timerSyncLock)
            {
                if (timer != null)
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void AddDevice(string serialNumber, IPAddress address)
        {
            lock (pingEntriesBySerialLock)
            {
                // A serial already watched is ignored, even when it comes with a new address.
                if (!pingEntriesBySerial.ContainsKey(serialNumber))
                {
                    Log.DebugFormat("[Monitor] Start ping monitoring for SN<{0}> at {1}",
                                    serialNumber, address);

                    var pe = new PingEntry(serialNumber, address);
                    pe.Ping.PingCompleted += OnPingCompleted;
                    pingEntriesBySerial.Add(serialNumber, pe);
                }
            }
        }

        public void RemoveDevice(string serialNumber)
        {
            lock (pingEntriesBySerialLock)
            {
                PingEntry pe;
                if (pingEntriesBySerial.TryGetValue(serialNumber, out pe))
                {
                    lock (pe)
                    {
                        Log.DebugFormat("[Monitor] Stop ping monitoring for SN<{0}> at {1}",
                        serialNumber, pe.Address);

                        // A reply still pending is cancelled, and the completion then returns
                        // early on Cancelled. Only a pending ping is cancelled: Mono's
                        // SendAsyncCancel throws when none is in progress.
                        if (pe.Ping != null && pe.PingInProgress)
                            pe.Ping.SendAsyncCancel();
                        pe.Dispose();                        
                    }
                    // The entry is removed after being disposed. An OnTimer snapshot taken earlier
                    // may still hold it, and then finds Ping null and skips it.
                    pingEntriesBySerial.Remove(serialNumber);
                }
            }
        }

        private void OnTimer(object state)
        {

            PingEntry[] entries;

            lock (pingEntriesBySerialLock)
            {
                // The values are copied under the lock so the sends below run without holding it
                // and do not block AddDevice or RemoveDevice.
                entries = new PingEntry[pingEntriesBySerial.Values.Count];
                pingEntriesBySerial.Values.CopyTo(entries, 0);
            }

            foreach (var pe in entries)
            {
                lock (pe)
                {
                    if(pe.PingInProgress)
                        continue;
                    if (pe.Ping == null)
                        continue;

                    // After a success the counter is 0. Ticks one and two raise it to 1 and 2 and
                    // skip, and tick three makes it 3 and sends. After a failure it stays above 2,
                    // so the next idle tick sends at once.
                    pe.TimerSkipCount++;
                    if (pe.TimerSkipCount <= TimerSkipMaxCount)
                        continue;

                    // Counts sends since the last success; OnPingCompleted logs it as the attempt
                    // number and compares it with RetryMaxCount.
                    pe.RetryCount++;

                    pe.PingInProgress = true;
                    // If SendAsync throws, no completion will arrive, so each handler clears the
                    // flag and a later tick tries again.
                    try
                    {
                        pe.Ping.SendAsync(pe.Address, PingResponseMaxDelay, pe);
                    }
                    catch (NotSupportedException)
                    {
                        pe.PingInProgress = false;
                    }
                    catch (InvalidOperationException)
                    {
                        pe.PingInProgress = false;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        pe.PingInProgress = false;
                    }
                    catch (ArgumentNullException)
                    {
                        pe.PingInProgress = false;
                    }
                    catch (SocketException)
                    {
                        pe.PingInProgress = false;
                    }
                }
            }
        }

        private void OnPingCompleted(object sender, PingCompletedEventArgs args)
        {
            if (args.Cancelled)
                return;

            // SendAsync was given the entry as user state, so the entry is found here without a
            // dictionary lookup.
            var pe = args.UserState as PingEntry;
            if (pe == null)
                return;

            lock (pe)
            {
                // The ping is over before DeviceLost is raised, so a handler that removes the device
                // does not cancel it.
                pe.PingInProgress = false;

                // Success clears both counters, which restarts the slow cadence and re-arms
                // DeviceLost. A ping that failed with an error has no reply and counts as failed.
                if (args.Error == null && args.Reply != null && args.Reply.Status == IPStatus.Success)
                {
                    pe.RetryCount = 0;
                    pe.TimerSkipCount = 0;
                }
                else
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "[Discovery]: Ping #{0} of device SN<{1}> at {2} failed: {3}",
                        pe.RetryCount, pe.SerialNumber, pe.Address, args.Reply != null ? (object)args.Reply.Status : args.Error);

                    if (pe.RetryCount == RetryMaxCount)
                    {
                        // Reads the handler into a local, so a subscriber leaving between the null
                        // check and the call cannot cause a null invocation.
                        var eh = Interlocked.CompareExchange(ref DeviceLost, null, null);
                        if(eh != null)
                            eh.Invoke(this, new DeviceSerialEventArgs(pe.SerialNumber));
                    }
                }
            }
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // The timer is stopped first so no tick starts new sends while entries are disposed.
            Stop();

            lock (pingEntriesBySerialLock)
            {
                foreach (var pd in pingEntriesBySerial.Values)
                {
                    lock (pd)
                    {
                        // As in RemoveDevice, only a pending ping is cancelled.
                        if (pd.Ping != null && pd.PingInProgress)
                            pd.Ping.SendAsyncCancel();
                        pd.Dispose();
                    }
                }
                pingEntriesBySerial.Clear();
            }

            lock(timerSyncLock)
                if (timer != null)
                {
                    // The timer is disposed last and set to null, which turns later Start and Stop
                    // calls into no-ops.
                    timer.Dispose();
                    timer = null;
                }
        }

        /// <summary>
        /// Per-device state. Its own lock guards PingInProgress, the counters and Ping.
        /// </summary>
        private class PingEntry : IDisposable
        {
            public PingEntry(string serial, IPAddress address)
            {
                SerialNumber = serial;
                Address = address;
                PingInProgress = false;
                RetryCount = 0;
                TimerSkipCount = 0;
                // Each device gets its own Ping, since one Ping instance runs only one async send
                // at a time.
                Ping = new Ping();
            }

            public Ping Ping { get; private set; }
            public string SerialNumber { get; private set; }
            public IPAddress Address { get; set; }

            public bool PingInProgress { get; set; }
            public int RetryCount { get; set; }
            public int TimerSkipCount { get; set; }

            public void Dispose()
            {
                Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                if (!disposing)
                    return;

                if (Ping != null)
                {
                    Ping.Dispose();
                    // Null marks the entry as disposed, and OnTimer skips entries whose Ping is
                    // null.
                    Ping = null;
                }
            }
        }
    }
}
