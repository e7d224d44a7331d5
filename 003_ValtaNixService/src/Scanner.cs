using System;
using System.Diagnostics;
using System.Threading;
using System.Timers;

namespace ValtaNix.Service
{
    public abstract class Scanner : IDisposable
    {
        /// <summary>
        /// Only feeds the stop timeout below: 10 times 1000 gives 10,000 ms.
        /// </summary>
        private const int MaximumInterval = 10;

        private const int MaximumStopTimeout = (MaximumInterval * 1000);

        /// <summary>
        /// The two index constants must match the order of handles in eventHandles, because WaitAny
        /// returns the index of the handle that was signaled.
        /// </summary>
        private const int ScanningDoneEventIndex = 0;

        private const int CancelRequestEventIndex = 1;

        private bool disposed;

        private TimeSpan interval;

        private System.Timers.Timer scanTimer;

        private Stopwatch previousScanTimer;

        private ManualResetEvent cancelRequestEvent;

        private EventWaitHandle[] eventHandles;

        private readonly object scanLock = new object();

        /// <summary>
        /// Intervals under ten seconds throw. The timer is built here but does not fire until Start
        /// runs.
        /// </summary>
        protected Scanner(TimeSpan interval)
        {
            if (!IsIntervalValid(interval))
            {
                throw new ArgumentOutOfRangeException("interval");
            }

            this.Stopped = false;
            this.interval = interval;
            this.ScanningDoneEvent = new ManualResetEvent(false);
            this.cancelRequestEvent = new ManualResetEvent(false);

            this.eventHandles = new EventWaitHandle[] { this.ScanningDoneEvent, this.cancelRequestEvent };

            this.previousScanTimer = new Stopwatch();
            this.scanTimer = new System.Timers.Timer(interval.TotalMilliseconds);

            // With AutoReset on, Elapsed keeps firing every interval rather than once.
            this.scanTimer.AutoReset = true;
            this.scanTimer.Elapsed += new ElapsedEventHandler(this.TimerElapsed);
        }

        public bool Scanning { get; private set; }

        public bool Stopped { get; private set; }

        /// <summary>
        /// Set when a tick arrives while a scan is running, so TimerElapsed runs one more scan
        /// after the current one instead of overlapping it.
        /// </summary>
        public bool RescanQueued { get; set; }

        public TimeSpan Interval
        {
            get
            {
                return this.interval;
            }

            // Invalid values are ignored without error. If the last scan started longer ago than
            // the new interval, a scan runs at once on the caller's thread and blocks until it
            // ends: for example, 40 s since the last start and a new interval of 30 s gives 40000
            // >= 30000.
            set
            {
                if (IsIntervalValid(value))
                {
                    this.interval = value;
                    this.scanTimer.Interval = value.TotalMilliseconds;

                    if (this.previousScanTimer.ElapsedMilliseconds >= value.TotalMilliseconds)
                    {
                        this.TimerElapsed(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// A derived class sets this once its scan finishes, which releases the WaitAny in
        /// TimerElapsed.
        /// </summary>
        protected ManualResetEvent ScanningDoneEvent { get; set; }

        public bool Start()
        {
            this.Stopped = false;
            // A running stopwatch doubles as the started flag, so a second Start returns false.
            // The cancel event is reset first so that an earlier Stop does not end new scans at
            // once.
            if (!this.previousScanTimer.IsRunning)
            {
                this.cancelRequestEvent.Reset();
                this.previousScanTimer.Start();
                this.scanTimer.Start();
                return true;
            }

            return false;
        }

        public void Stop()
        {
            if (this.previousScanTimer.IsRunning)
            {
                this.scanTimer.Stop();
                this.previousScanTimer.Reset();

                Stopwatch stopTimeoutStopWatch = new Stopwatch();
                this.cancelRequestEvent.Set();
                stopTimeoutStopWatch.Start();

                // Polls every 100 ms for at most 10 s. Stopped becomes true even if a scan is
                // still running when the wait times out.
                while (this.Scanning && stopTimeoutStopWatch.ElapsedMilliseconds < MaximumStopTimeout)
                {
                    Thread.Sleep(100);
                }

                this.Stopped = true;

                stopTimeoutStopWatch.Stop();
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.cancelRequestEvent.Dispose();
                    this.ScanningDoneEvent.Dispose();
                    this.scanTimer.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Should begin a scan and later set ScanningDoneEvent. Until then, TimerElapsed waits
        /// unless Stop sets the cancel event.
        /// </summary>
        protected abstract void TimerElapsedCallback();

        private static bool IsIntervalValid(TimeSpan interval)
        {
            // For example, 9.5 s is rejected and exactly 10 s is accepted.
            return interval.TotalSeconds >= 10;
        }

        private void TimerElapsed(object sender, ElapsedEventArgs eventArgs)
        {
            do
            {
                // The lock lets only one thread start a scan. A tick that arrives during a scan
                // only queues a rescan and returns.
                lock (this.scanLock)
                {
                    if (this.Scanning)
                    {
                        this.RescanQueued = true;
                        return;
                    }

                    this.RescanQueued = false;
                    this.Scanning = true;
                }

                // Restart would also start a stopped stopwatch, which would make Start treat the
                // scanner as already running after Stop.
                if (this.previousScanTimer.IsRunning)
                {
                    this.previousScanTimer.Restart();
                }

                this.TimerElapsedCallback();

                switch (WaitHandle.WaitAny(this.eventHandles))
                {
                    case ScanningDoneEventIndex:

                        // Scanning is done
                        this.ScanningDoneEvent.Reset();
                        this.Scanning = false;

                        break;

                    case CancelRequestEventIndex:
                        // Cancel Request
                        this.Scanning = false;

                        break;
                }
            }
            while (this.RescanQueued);
        }
    }
}
