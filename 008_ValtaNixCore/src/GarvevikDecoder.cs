/*
 * Tracks a decoder device's state and turns the cumulative decoding-statistics snapshots it is fed
 * into three views. The views are the raw latest snapshot, the change since the previous snapshot,
 * and the change across a window of up to five snapshots. Each call to AddDecodingStatistics may
 * also log the snapshot and any growth in error counters. It then updates the views through two
 * fixed-size ring buffers. Start, Stop, parameter writes and identity are routed through the base
 * device, its monitor and its parameter lock.
 */
using System;
using System.IO;
using Garvevik.Common;
using Garvevik.Decoder.Common;


namespace ValtaNix.Core
{
    class GarvevikDecoder : GarvevikDevice, IGarvevikDecoder
    {
        /// <summary>
        /// Slot count of the ring used for the windowed view; with five slots the window spans at
        /// most four intervals between snapshots.
        /// </summary>
        const uint CurrentStatsBufferSize = 5;
        /// <summary>
        /// Slot count of the ring used for the latest-interval view; two slots hold exactly the
        /// previous and the newest snapshot.
        /// </summary>
        const uint RecentStatsBufferSize = 2;
        DecoderState state;
        /// <summary>
        /// Holds the most recent snapshot exactly as received, and serves as the previous reference
        /// for error logging.
        /// </summary>
        DecodingStatistics cumulativeDecodingStatistics = new DecodingStatistics();
        DecodingStatistics currentDecodingStatistics = new DecodingStatistics();
        DecodingStatistics averageDecodingStatistics = new DecodingStatistics();
        /// <summary>
        /// Index and saturating count for the five-slot currentSampleSet ring; the count stops at
        /// 5.
        /// </summary>
        uint currentAverageSampleIndex;
        uint currentAverageSampleCount;
        DecodingStatistics[] currentSampleSet = new DecodingStatistics[CurrentStatsBufferSize];
        /// <summary>
        /// Index and saturating count for the two-slot currentStats ring; the count stops at 2.
        /// </summary>
        uint currentSampleBufferIndex;
        uint currentSampleBufferCount;
        DecodingStatistics[] currentStats = new DecodingStatistics[RecentStatsBufferSize];

        public GarvevikDecoder(string serialNumber, DeviceMonitor monitor)
            : base(serialNumber, monitor)
        {
            // Giving every decoder an AllDecoderParameters keeps the typed property below and
            // SetDecodingParameters working, as long as the base setter is not given another type.
            AllDeviceParameters = new AllDecoderParameters();
        }

        #region IGarvevikDecoder Members

        public DecoderState State
        {
            get { return this.state; }
        }

        public AllDecoderParameters AllDecoderParameters
        {
            // The as-cast yields null if AllDeviceParameters has been replaced with a non-decoder
            // parameter set.
            get { return this.AllDeviceParameters as AllDecoderParameters; }
        }

        public IDecodingStatistics CumulativeDecodingStatistics
        {
            get { return this.cumulativeDecodingStatistics; }
        }

        public IDecodingStatistics CurrentDecodingStatistics
        {
            get { return this.currentDecodingStatistics; }
        }

        public IDecodingStatistics AverageDecodingStatistics
        {
            get { return this.averageDecodingStatistics; }
        }

        public static bool operator ==(GarvevikDecoder decoder1, GarvevikDecoder decoder2)
        {
            // Casting to object skips this overload when testing for null; Object.Equals then
            // returns true only when both sides are null.
            if ((object)decoder1 == null || (object)decoder2 == null)
            {
                return Object.Equals(decoder1, decoder2);
            }
            return decoder1.Equals(decoder2);
        }

        public static bool operator !=(GarvevikDecoder decoder1, GarvevikDecoder decoder2)
        {
            if (decoder1 == null || decoder2 == null)
            {
                return !Object.Equals(decoder1, decoder2);
            }
            return !decoder1.Equals(decoder2);
        }

        public bool Equals(IGarvevikDecoder other)
        {
            if (other == null) return false;
            // Identity is the serial number alone, so any IGarvevikDecoder with the same serial
            // compares equal.
            return this.SerialNumber == other.SerialNumber;
        }

        public bool Equals(GarvevikDecoder other)
        {
            return Equals((IGarvevikDecoder)other);
        }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            IGarvevikDecoder decoderInterface = obj as IGarvevikDecoder;
            if ((Object)decoderInterface == null)
                return false;
            else
                return Equals(decoderInterface);
        }

        public override int GetHashCode()
        {
            // Hashing the serial keeps equal decoders hashing alike, matching Equals.
            return this.SerialNumber.GetHashCode();
        }

        public void SetState(DecoderState state)
        {
            this.state = state;
        }

        public Result Start()
        {
            // The monitor performs the start for this decoder and supplies the Result.
            return this.Monitor.Start(this);
        }

        public Result Stop()
        {
            return this.Monitor.Stop(this);
        }

        #endregion

        internal void SetDecodingParameters(DecodingParameters decodingParameters)
        {
            // Takes the same lock the base-class setters use, so a parameter write never
            // interleaves with another one.
            lock (this.SyncDeviceParameters)
            {
                AllDecoderParameters allDecoderParameters = this.AllDeviceParameters as AllDecoderParameters;
                // If the parameter set is not a decoder set, the new decoding parameters are
                // silently dropped.
                if (allDecoderParameters != null)
                {
                    allDecoderParameters.DecodingParameters = decodingParameters;
                }
            }
        }

        internal void AddDecodingStatistics(DecodingStatistics decodingStatistics)
        {
            if (LogStatsEnabled)
            {
                LogStats(decodingStatistics);
            }

            // LogStatsError compares against cumulativeDecodingStatistics, so both log calls must
            // run before the assignment below replaces it.
            if (LogStatsErrorsEnabled)
            {
                LogStatsError(decodingStatistics);
            }


            this.cumulativeDecodingStatistics = decodingStatistics;

            bool firstEntry = (currentSampleBufferCount == 0);

            if (firstEntry)
            {
                currentSampleBufferIndex = 0;
            }
            else
            {
                // With two slots the index alternates 0, 1, 0, 1 after the first entry.
                currentSampleBufferIndex = (currentSampleBufferIndex + 1) % RecentStatsBufferSize;
            }

            currentStats.SetValue(decodingStatistics, currentSampleBufferIndex);

            currentSampleBufferCount = Math.Min(RecentStatsBufferSize, currentSampleBufferCount + 1);

            if (firstEntry)
            {
                // A single snapshot has no predecessor, so the latest-interval view is the
                // snapshot itself.
                currentDecodingStatistics = decodingStatistics;
            }
            else
            {
                // In a two-slot ring, (index + 1) % 2 is the other slot, which holds the previous
                // snapshot. For example, NbFrames of 100 then 130 gives a current NbFrames of 30.
                DecodingStatistics oldSampleStats = (DecodingStatistics)(currentStats.GetValue((currentSampleBufferIndex + 1) % RecentStatsBufferSize));
                DecodingStatistics newSampleStats = (DecodingStatistics)(currentStats.GetValue(currentSampleBufferIndex));
                currentDecodingStatistics = new DecodingStatistics(
                    newSampleStats.ElapsedTimeUsec - oldSampleStats.ElapsedTimeUsec,
                    newSampleStats.NbBits - oldSampleStats.NbBits,
                    newSampleStats.NbPackets - oldSampleStats.NbPackets,
                    newSampleStats.NbFrames - oldSampleStats.NbFrames,
                    newSampleStats.NbPacketsDropped - oldSampleStats.NbPacketsDropped,
                    newSampleStats.NbIncompleteFrames - oldSampleStats.NbIncompleteFrames,
                    newSampleStats.NbLateFrames - oldSampleStats.NbLateFrames);
            }

            if (currentAverageSampleCount == 0)
            {
                currentAverageSampleIndex = 0;
            }
            else
            {
                currentAverageSampleIndex = (currentAverageSampleIndex + 1) % CurrentStatsBufferSize;
            }

            currentSampleSet.SetValue(decodingStatistics, currentAverageSampleIndex);

            currentAverageSampleCount = Math.Min(CurrentStatsBufferSize, currentAverageSampleCount + 1);

            // With one sample there is nothing to subtract, so the windowed view equals the
            // snapshot.
            if (currentAverageSampleCount == 1)
            {
                this.averageDecodingStatistics = decodingStatistics;
            }
            else
            {
                DecodingStatistics oldSample;
                // Until the ring fills, slot 0 still holds the very first snapshot, so the window
                // grows from the first sample: with 3 samples it is sample 3 minus sample 1.
                if (currentAverageSampleCount < CurrentStatsBufferSize)
                {
                    oldSample = (DecodingStatistics)(this.currentSampleSet.GetValue(0));
                }
                else
                {
                    // Once full, the slot after the newest is the oldest retained. At the 6th
                    // snapshot the index is 0, so slot 1 (the 2nd snapshot) is subtracted, giving
                    // a window over the last five snapshots. The result is a difference, not
                    // divided by the count.
                    oldSample = (DecodingStatistics)(this.currentSampleSet.GetValue((currentAverageSampleIndex + 1) % CurrentStatsBufferSize));
                }
                DecodingStatistics newSample = (DecodingStatistics)(this.currentSampleSet.GetValue(currentAverageSampleIndex));
                this.averageDecodingStatistics = new DecodingStatistics(
                    newSample.ElapsedTimeUsec - oldSample.ElapsedTimeUsec,
                    newSample.NbBits - oldSample.NbBits,
                    newSample.NbPackets - oldSample.NbPackets,
                    newSample.NbFrames - oldSample.NbFrames,
                    newSample.NbPacketsDropped - oldSample.NbPacketsDropped,
                    newSample.NbIncompleteFrames - oldSample.NbIncompleteFrames,
                    newSample.NbLateFrames - oldSample.NbLateFrames);
            }
        }

        private void LogStats(DecodingStatistics stats)
        {
            // The bit rate comes from the snapshot's own Bitrate value; elapsed time is printed in
            // microseconds.
            string info = String.Format("{0} Decoder \tReceived: {1} Elapsed: {2:N0}us\tBit rate: {3:00.0} Mb/s \tIncomplete frames:{4:N0} \tLate Frames:{5:N0} \tPackets Dropped:{6:N0}",
                this.SerialNumber,
                System.DateTime.Now,
                stats.ElapsedTimeUsec,
                stats.Bitrate,
                stats.NbIncompleteFrames,
                stats.NbLateFrames,
                stats.NbPacketsDropped);

            // The lock is static and shared by all devices, so lines from several decoders do not
            // interleave. The file is reopened in append mode on every call.
            lock (StatsLogSyncLock)
            {
                Console.WriteLine(info);
                using (StreamWriter writer = new StreamWriter(GarvevikDevice.StatsLogFilePath, true))
                {
                    writer.WriteLine(info);
                }
            }
        }

        private void LogStatsError(DecodingStatistics newStats)
        {
            // Use cumulative stats as reference because individual stats are sometimes reset to zero on firmware.
            DecodingStatistics prevState = this.cumulativeDecodingStatistics;

            // Counters that went down, such as after a firmware reset, yield 0 instead of a
            // negative difference. For example, late frames of 10 then 4 report nothing.
            ulong skippedFrames = (ulong)(prevState.NbIncompleteFrames < newStats.NbIncompleteFrames ? (newStats.NbIncompleteFrames - prevState.NbIncompleteFrames) : 0);
            ulong lateFrames = (ulong)(prevState.NbLateFrames < newStats.NbLateFrames ? (newStats.NbLateFrames - prevState.NbLateFrames) : 0);
            ulong droppedPackets = (ulong)(prevState.NbPacketsDropped < newStats.NbPacketsDropped ? (newStats.NbPacketsDropped - prevState.NbPacketsDropped) : 0);

            // A line is written only when at least one error counter grew since the previous
            // snapshot.
            if (skippedFrames != 0 || lateFrames != 0 || droppedPackets != 0)
            {
                string info = String.Format(">>>>>>> {0} Decoder \tReceived: {1} Elapsed: {2:N0} ", this.SerialNumber, System.DateTime.Now, newStats.ElapsedTimeUsec);

                if (skippedFrames != 0)
                {
                    info += String.Format("\tskipped {0} frame(s) ", skippedFrames);
                }

                if (lateFrames != 0)
                {
                    info += String.Format("\t{0} frame(s) were late ", lateFrames);
                }

                if (droppedPackets != 0)
                {
                    info += String.Format("\t{0} packet(s) were dropped", droppedPackets);
                }

                lock (StatsLogSyncLock)
                {
                    Console.WriteLine(info);
                    using (StreamWriter writer = new StreamWriter(GarvevikDevice.StatsLogFilePath, true))
                    {
                        writer.WriteLine(info);
                    }
                }
            }
        }
    }
}
