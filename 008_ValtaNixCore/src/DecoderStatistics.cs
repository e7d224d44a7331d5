/*
 * Holds one decoder statistics sample as counters keyed by stream id. The dictionary is created
 * empty, so entries can be added without a null check. Each stream's counters are unsigned 64-bit
 * values, set together through the full constructor or one by one after the parameterless one.
 */
using System;
using System.Collections.Generic;

namespace ValtaNix.Core
{
    /// <summary>
    /// One statistics sample of a decoder: the counters of each of its streams.
    /// </summary>
    [Serializable]
    public class DecoderStatistics : DeviceStatistics
    {
        public DecoderStatistics()
        {
            StatisticsByStreamId = new Dictionary<DecodeStreamId, DecodingStreamStatistics>();
        }

        public Dictionary<DecodeStreamId, DecodingStreamStatistics> StatisticsByStreamId { get; set; }
    }

    /// <summary>
    /// Counters of a decoder's stream since it started, elapsed time in microseconds.
    /// </summary>
    [Serializable]
    public class DecodingStreamStatistics
    {
        public DecodingStreamStatistics()
        {
        }

        /// <summary>
        /// CurrentState is not a parameter, so it stays at default(DecoderState) unless it is set
        /// afterwards.
        /// </summary>
        public DecodingStreamStatistics(ulong elapsedTime, ulong totalBitCount, ulong totalPacketCount, ulong totalFrameCount,
            ulong droppedPacketCount, ulong incompleteFrameCount, ulong lateFrameCount)
        {
            ElapsedTime = elapsedTime;
            TotalBitCount = totalBitCount;
            TotalPacketCount = totalPacketCount;
            TotalFrameCount = totalFrameCount;
            DroppedPacketCount = droppedPacketCount;
            IncompleteFrameCount = incompleteFrameCount;
            LateFrameCount = lateFrameCount;
        }

        public DecoderState CurrentState { get; set; }
        public ulong ElapsedTime { get; set; }
        /// <summary>
        /// This counts bits, not bytes: divide by 8 for bytes, e.g. 8000 bits is 1000 bytes.
        /// </summary>
        public ulong TotalBitCount { get; set; }
        public ulong TotalPacketCount { get; set; }
        public ulong TotalFrameCount { get; set; }
        public ulong DroppedPacketCount { get; set; }
        public ulong IncompleteFrameCount { get; set; }
        public ulong LateFrameCount { get; set; }
    }
}
