/*
 * Carries the status a device reports about itself over protobuf. An abstract DeviceInfoData holds
 * what both kinds of device share, and EncoderInfoData or DecoderInfoData stands in its place on
 * the wire. ContextData.Info uses it this way, and ProtoInclude lets the receiver rebuild the
 * right subtype. The smaller classes hold network, failsafe and per-stream decoding status, and
 * nest inside these.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// What a device reports about itself. Device-side twin of ValtaNix.Core.DeviceInfoData: the
    /// members of the Core classes of the same names, so that the service maps them by name.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [ProtoInclude(100, typeof(EncoderInfoData))]
    [ProtoInclude(101, typeof(DecoderInfoData))]
    public abstract class DeviceInfoData
    {
        /// <summary>
        /// Tags 1 to 5 here and tags 1 to 8 in the subtypes don't clash, because protobuf-net
        /// writes a subtype's own members in a nested message under its ProtoInclude tag (100 or
        /// 101). Renumbering any tag breaks the exchange with devices that use the current numbers.
        /// </summary>
        [ProtoMember(1)]
        public string SerialNumber { get; set; }

        [ProtoMember(2)]
        public string FirmwareRevision { get; set; }

        [ProtoMember(3)]
        public byte[] HdmiOutEdid { get; set; }

        [ProtoMember(4)]
        public Dictionary<string, NetworkStatus> NetworkStatusByPort { get; set; }

        /// <summary>
        /// Whether the firmware supports a forced reboot; the service keeps it with its known devices.
        /// </summary>
        [ProtoMember(5)]
        public bool ForceRebootSupported { get; set; }

        /// <summary>
        /// Copies by serializing and reading back with protobuf-net, so only ProtoMember members
        /// come across and the subtype is rebuilt through ProtoInclude. The copy comes back as
        /// object, so callers must cast it.
        /// </summary>
        public object DeepClone()
        {
            return Serializer.DeepClone(this);
        }
    }

    [Serializable]
    [ProtoContract]
    public class EncoderInfoData : DeviceInfoData
    {
        /// <summary>
        /// Enum members travel as their numeric positions, so EncoderState's member order has to
        /// match its Core twin.
        /// </summary>
        [ProtoMember(1)]
        public EncoderState State { get; set; }

        [ProtoMember(2)]
        public string StreamAddress { get; set; }

        [ProtoMember(3)]
        public bool HdmiInVideoPresent { get; set; }

        [ProtoMember(4)]
        public VideoMode HdmiInVideoMode { get; set; }

        [ProtoMember(5)]
        public bool AnalogInAudioPresent { get; set; }

        [ProtoMember(6)]
        public bool HdmiInAudioPresent { get; set; }

        [ProtoMember(7)]
        public bool DelayedRecordingInProgress { get; set; }

        [ProtoMember(8)]
        public Result Result { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class DecoderInfoData : DeviceInfoData
    {
        [ProtoMember(1)]
        public DecoderState State { get; set; }

        [ProtoMember(2)]
        public FailsafeInfoData FailsafeInfo { get; set; }

        /// <summary>
        /// Per-stream status keyed by DecodeStreamId (StreamIdNone or Stream1). Its value reuses
        /// the VideoMode class from VideoParameters.cs.
        /// </summary>
        [ProtoMember(3)]
        public Dictionary<DecodeStreamId, DecodingStreamInfo> InfoByStreamId { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class FailsafeInfoData
    {
        [ProtoMember(1)]
        public string FileName { get; set; }

        [ProtoMember(2)]
        public long FileSize { get; set; }

        [ProtoMember(3)]
        public long FreeSpaceSize { get; set; }

        [ProtoMember(4)]
        public long TotalSize { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class DecodingStreamInfo
    {
        [ProtoMember(1)]
        public VideoMode Information { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class NetworkStatus
    {
        [ProtoMember(1)]
        public bool LinkStatus { get; set; }

        [ProtoMember(2)]
        public int Speed { get; set; }

        [ProtoMember(3)]
        public NetworkDuplex Duplex { get; set; }
    }
}
