/*
 * Carries one statistics sample per kind of device. The empty abstract DeviceStatistics lets
 * ContextData.Statistics hold EncoderStatistics and DecoderStatistics alike, each rebuilt as its
 * own subtype through the ProtoInclude tags. Encoders report one stream's counters; decoders
 * report a dictionary of counters per DecodeStreamId.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// A device's statistics sample. Device-side twin of ValtaNix.Core.DeviceStatistics: the members
    /// of the Core classes of the same names, so that the service maps them by name.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [ProtoInclude(100, typeof(EncoderStatistics))]
    [ProtoInclude(101, typeof(DecoderStatistics))]
    public abstract class DeviceStatistics
    {
    }

    [Serializable]
    [ProtoContract]
    public class EncoderStatistics : DeviceStatistics
    {
        [ProtoMember(1)]
        public EncodingStreamStatistics StreamStatistics { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class EncodingStreamStatistics
    {
        /// <summary>
        /// Travels as the position in EncoderState, e.g. Encoding goes as 4.
        /// </summary>
        [ProtoMember(1)]
        public EncoderState CurrentState { get; set; }

        [ProtoMember(2)]
        public ulong ElapsedTime { get; set; }

        /// <summary>
        /// The last-second counts sit beside the running totals, so a rate need not be worked out
        /// from two samples.
        /// </summary>
        [ProtoMember(3)]
        public ulong BitCountInLastSecond { get; set; }

        [ProtoMember(4)]
        public ulong FrameCountInLastSecond { get; set; }

        [ProtoMember(5)]
        public ulong TotalBitCount { get; set; }

        [ProtoMember(6)]
        public ulong TotalFrameCount { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class DecoderStatistics : DeviceStatistics
    {
        [ProtoMember(1)]
        public Dictionary<DecodeStreamId, DecodingStreamStatistics> StatisticsByStreamId { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class DecodingStreamStatistics
    {
        /// <summary>
        /// Travels as the position in DecoderState, e.g. Decoding goes as 6.
        /// </summary>
        [ProtoMember(1)]
        public DecoderState CurrentState { get; set; }

        [ProtoMember(2)]
        public ulong ElapsedTime { get; set; }

        [ProtoMember(3)]
        public ulong TotalBitCount { get; set; }

        [ProtoMember(4)]
        public ulong TotalPacketCount { get; set; }

        [ProtoMember(5)]
        public ulong TotalFrameCount { get; set; }

        /// <summary>
        /// Dropped, incomplete and late counts are separate totals beside TotalPacketCount and
        /// TotalFrameCount; nothing here relates them.
        /// </summary>
        [ProtoMember(6)]
        public ulong DroppedPacketCount { get; set; }

        [ProtoMember(7)]
        public ulong IncompleteFrameCount { get; set; }

        [ProtoMember(8)]
        public ulong LateFrameCount { get; set; }
    }
}
