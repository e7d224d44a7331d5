/*
 * Mirrors the last known condition of one remote encoder (run state, stream address, parameter
 * set, statistics and video input info) and hands Start and Stop to the owning monitor. The
 * internal setters let code in this assembly push updates into the object. The parameter setters
 * all lock on SyncDeviceParameters, so their writes do not run at the same time. Each statistics
 * report goes into a five-slot ring buffer, and a windowed average is built from the gap between
 * the oldest and newest cumulative counters held there. Two encoders count as equal when their
 * serial numbers match.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Garvevik.Common;
using Matrox.Utilities;
using DE = Garvevik.Encoder.Common;

namespace ValtaNix.Core
{
    /// <summary>
    /// This class represents a remote GarvevikEncoder object. 
    /// It can only be initialized by the DeviceMonitor object
    /// which discovers devices available on the network.
    /// Refer to the DeviceMonitor class for details.
    /// </summary>
    internal class GarvevikEncoder : GarvevikDevice, IGarvevikEncoder
    {
        /// <summary>
        /// Number of statistics reports kept, so the average covers the newest report and up to
        /// four before it.
        /// </summary>
        private const uint CurrentStatsBufferSize = 5;
        private string streamAddress;
        private EncoderState state;
        private EncodingStatistics encodingStatistics = new EncodingStatistics();
        private EncodingStatistics averageEncodingStatistics = new EncodingStatistics();
        /// <summary>
        /// Ring of recent reports, written in slot order and wrapping back to slot 0 after slot 4.
        /// </summary>
        private EncodingStatistics[] latestStatisticsBuffer = new EncodingStatistics[CurrentStatsBufferSize];
        /// <summary>
        /// statisticsBufferIndex is the slot of the newest report, and statisticsBufferCount is how
        /// many slots are filled, capped at CurrentStatsBufferSize.
        /// </summary>
        private uint statisticsBufferIndex, statisticsBufferCount;
        private VideoInputInfo videoInputInfo = new VideoInputInfo();


        /// <summary>
        /// Initializes the device and its parameters container.
        /// </summary>
        public GarvevikEncoder(string serialNumber, DeviceMonitor monitor) : base(serialNumber, monitor)
        {
            // Setting the encoder-specific container here lets the `as AllEncoderParameters` casts
            // below succeed.
            AllDeviceParameters = new AllEncoderParameters();
        }

        public EncoderState State
        {
            get { return state; }
        }

        public string StreamAddress
        {
            get { return streamAddress; }
        }

        public AllEncoderParameters AllEncoderParameters
        {
            // Yields null if AllDeviceParameters holds a container of any other type.
            get { return AllDeviceParameters as AllEncoderParameters; }
        }

        public IEncodingStatistics EncodingStatistics
        {
            get { return encodingStatistics; }
        }

        public IEncodingStatistics AverageEncodingStatistics
        {
            get { return averageEncodingStatistics; }
        }

        public VideoInputInfo VideoInputInfo
        {
            get { return videoInputInfo; }
        }

        #region Equality Operators & methods

        public static bool operator ==(GarvevikEncoder encoder1, GarvevikEncoder encoder2)
        {
            // Casting to object stops the null checks from calling this operator again and
            // recursing.
            if ((object)encoder1 == null || (object)encoder2 == null)
                return Object.Equals(encoder1, encoder2);

            return encoder1.Equals(encoder2);
        }

        public static bool operator !=(GarvevikEncoder encoder1, GarvevikEncoder encoder2)
        {
            if (encoder1 == null || encoder2 == null)
                return !Object.Equals(encoder1, encoder2);

            return !encoder1.Equals(encoder2);
        }

        /// <summary>
        /// Only the serial number is compared, so any IGarvevikEncoder implementation with the same
        /// serial is equal to this one.
        /// </summary>
        public bool Equals(IGarvevikEncoder other)
        {
            if (other == null)
                return false;

            return SerialNumber == other.SerialNumber;
        }

        public bool Equals(GarvevikEncoder other)
        {
            return Equals((IGarvevikEncoder)other);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            
            // Objects that are not IGarvevikEncoder are never equal to this one.
            var encoder = obj as IGarvevikEncoder;
            return encoder != null && Equals(encoder);
        }

        public override int GetHashCode()
        {
            // Hashes the same value that Equals compares, so equal encoders give equal hash codes.
            return SerialNumber.GetHashCode();
        }           
        #endregion


        public Result Start()
        {
            // The monitor does the work and receives this encoder as the target.
            return Monitor.Start(this);
        }

        public Result Stop()
        {
            return Monitor.Stop(this);
        }


        internal void SetState(EncoderState state)
        {
            this.state = state;
        }


        internal void SetStreamAddress(string streamAddress)
        {
            this.streamAddress = streamAddress;
        }

        internal void SetEncodingParameters(DE.EncodingParameters encodingParameters)
        {
            // Shares the SyncDeviceParameters lock with the other parameter setters, so writes to
            // the container do not overlap.
            lock (SyncDeviceParameters)
            {
                var encoderDeviceParameters = AllDeviceParameters as AllEncoderParameters;
                // The write is skipped without a signal if the container is not an encoder
                // container.
                if (encoderDeviceParameters != null)
                    encoderDeviceParameters.EncodingParameters = encodingParameters;
            }
        }

        internal void SetVideoCaptureParameters(DE.VideoCaptureParameters videoCaptureParameters)
        {
            lock (SyncDeviceParameters)
            {
                var encoderDeviceParameters = AllDeviceParameters as AllEncoderParameters;
                if (encoderDeviceParameters != null)
                    encoderDeviceParameters.VideoCaptureParameters = videoCaptureParameters;
            }
        }

        internal void SetAudioCaptureParameters(DE.AudioCaptureParameters audioCaptureParameters)
        {
            lock (SyncDeviceParameters)
            {
                var encoderDeviceParameters = AllDeviceParameters as AllEncoderParameters;
                if (encoderDeviceParameters != null)
                    encoderDeviceParameters.AudioCaptureParameters = audioCaptureParameters;
            }
        }

        /// <summary>
        /// Stores the latest report, appends it to the ring and recomputes
        /// averageEncodingStatistics from the ring's oldest and newest reports.
        /// </summary>
        internal void AddEncodingStatistics(EncodingStatistics encodingStatistics)
        {
            if (LogStatsEnabled)
                LogStats(encodingStatistics);

            this.encodingStatistics = encodingStatistics;

            // The first report ever goes to slot 0, and later reports move one slot forward with
            // wrap-around.
            if (statisticsBufferCount == 0)
            {
                statisticsBufferIndex = 0;
            }
            else
            {
                statisticsBufferIndex = (statisticsBufferIndex + 1) % CurrentStatsBufferSize;
            }

            latestStatisticsBuffer.SetValue(encodingStatistics, statisticsBufferIndex);
            // The count grows 1, 2 … 5 and then stays at 5 while old slots are overwritten.
            statisticsBufferCount = Math.Min(CurrentStatsBufferSize, statisticsBufferCount + 1);

            if (statisticsBufferCount == 1)
            {
                // No prior stats to compare with.  Use cumulative.
                averageEncodingStatistics = encodingStatistics;
                return;
            }

            EncodingStatistics oldestStatistics;
            // Before the ring wraps, slot 0 still holds the first report, so it is the oldest.
            if (statisticsBufferCount < CurrentStatsBufferSize)
            {
                oldestStatistics = (EncodingStatistics)latestStatisticsBuffer.GetValue(0);
            }
            else
            {
                // Once the ring is full, the slot after the newest is the oldest, e.g. newest 4
                // gives oldest (4+1)%5 = 0, and newest 0 gives oldest 1.
                oldestStatistics = (EncodingStatistics)latestStatisticsBuffer.GetValue((statisticsBufferIndex + 1) % CurrentStatsBufferSize);
            }

            EncodingStatistics newestStatistics = (EncodingStatistics)latestStatisticsBuffer.GetValue(statisticsBufferIndex);

            // Totals become differences over the window, e.g. NbBits of 9000 then 4000 gives 5000,
            // while the last-second fields are copied from the newest report.
            averageEncodingStatistics = new EncodingStatistics(
                newestStatistics.ElapsedTimeUsec - oldestStatistics.ElapsedTimeUsec,
                newestStatistics.NbBits - oldestStatistics.NbBits,
                newestStatistics.NbFrames - oldestStatistics.NbFrames,
                newestStatistics.NbBitsLastSec,
                newestStatistics.NbFramesLastSec
            );

        }

        internal void SetPassThroughModeParameter(PassThroughModeParameter passThroughModeParameter)
        {
            lock (SyncDeviceParameters)
            {
                var encoderDeviceParameters = AllDeviceParameters as AllEncoderParameters;
                if (encoderDeviceParameters != null)
                    encoderDeviceParameters.PassThroughModeParameter = passThroughModeParameter;
            }
        }

        internal void SetVideoInputInfo(VideoInputInfo info)
        {
            videoInputInfo = info;
        }

        /// <summary>
        /// Use this method only to debug the system when suspecting that encoders have
        /// different statistics, by having more than one instance of ValtaNix.Core
        /// simultaneously active on the same computer. This method is only to be used with the source code of ValtaNix.Core.
        /// </summary>
        private void LogStats(EncodingStatistics stats)
        {
            // Timestamps the line with local receive time, elapsed microseconds, bit rate and
            // last-second counts.
            var message = $"{SerialNumber} Encoder \tReceived: {DateTime.Now} Elapsed: {stats.ElapsedTimeUsec:N0}us \tBit rate: {stats.Bitrate:00.0} Mb/s \tEncoded: {stats.NbBitsLastSec:N0} bits \tFrames: {stats.NbFramesLastSec:N0}";

            // Holding StatsLogSyncLock serializes console and file writes made by callers that use
            // the same lock object.
            lock (StatsLogSyncLock)
            {
                Console.WriteLine(message);
                // The file is opened in append mode and closed again for each message.
                using (StreamWriter sw = new StreamWriter(StatsLogFilePath, true))
                    sw.WriteLine(message);
            }
        }
    }
}
