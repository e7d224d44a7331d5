/*
 * Describes the settings a device applies and reports, in the protobuf form both sides share.
 * DeviceSettingsData holds what both kinds of device have, and EncoderSettingsData or
 * DecoderSettingsData stands in its place on the wire through ProtoInclude. The other classes are
 * nested groups that hang off those two: capture, encoding, recording, serial port, network and
 * video output. SetSettingsRequest sends one of them with a DeviceSettingsExtraData beside it, and
 * ContextData.Settings brings one back. No class here checks or derives a value; each is a bag of
 * tagged properties.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// A device's settings. Device-side twin of ValtaNix.Core.DeviceSettingsData: the members of the
    /// Core classes of the same names, so that the service maps them by name. Start and stop of
    /// encoding (EncoderSettingsData.Action, Recording.Enable) and decoding (ActionByStreamId) are
    /// settings too.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [ProtoInclude(100, typeof(EncoderSettingsData))]
    [ProtoInclude(101, typeof(DecoderSettingsData))]
    public abstract class DeviceSettingsData
    {
        /// <summary>
        /// Tags restart at 1 in each subtype because protobuf-net writes the subtype's members in a
        /// nested message under tag 100 or 101. Renumbering any tag breaks the exchange with
        /// devices that use the current numbers.
        /// </summary>
        [ProtoMember(1)]
        public string FriendlyName { get; set; }

        [ProtoMember(2)]
        public bool HdmiAudioOut { get; set; }

        [ProtoMember(3)]
        public VideoOutData HdmiDisplay { get; set; }

        /// <summary>
        /// Keyed by a string and sent as key/value pairs. Nothing here checks the key against the
        /// entry's AdapterName.
        /// </summary>
        [ProtoMember(4)]
        public Dictionary<string, NetworkConfigData> AllNetworkData { get; set; }

        /// <summary>
        /// Makes a deep copy through a protobuf round trip, so members without ProtoMember are
        /// lost. DeviceSettingsExtraData is not part of this object, so it is never copied with it.
        /// </summary>
        public object DeepClone()
        {
            return Serializer.DeepClone(this);
        }
    }

    [Serializable]
    [ProtoContract]
    public class EncoderSettingsData : DeviceSettingsData
    {
        [ProtoMember(1)]
        public StreamAction Action { get; set; }

        [ProtoMember(2)]
        public CaptureData CaptureData { get; set; }

        [ProtoMember(3)]
        public EncodingData EncodingData { get; set; }

        [ProtoMember(4)]
        public EncoderVideoOutData EncoderVideoOut { get; set; }

        [ProtoMember(5)]
        public MulticastData Multicast { get; set; }

        [ProtoMember(6)]
        public RecordingData Recording { get; set; }

        [ProtoMember(7)]
        public RtspData RTSP { get; set; }

        /// <summary>
        /// RS232 and RS232Settings repeat the serial fields. RS232Settings adds Mode (Undefined,
        /// Conduit or Tcp), TcpMode and TcpPort, and numbers its tags differently, so the two are
        /// not interchangeable on the wire.
        /// </summary>
        [ProtoMember(8)]
        public RS232Data RS232 { get; set; }

        [ProtoMember(9)]
        public RS232SettingsData RS232Settings { get; set; }

        [ProtoMember(10)]
        public string DefaultBitmapPath { get; set; }

        /// <summary>
        /// Raw EDID bytes for the HDMI input. The output's EDID is reported in
        /// DeviceInfoData.HdmiOutEdid and is not set here.
        /// </summary>
        [ProtoMember(11)]
        public byte[] HdmiInEdid { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class DecoderSettingsData : DeviceSettingsData
    {
        /// <summary>
        /// Both dictionaries are keyed by DecodeStreamId, so a stream's action and its address are
        /// looked up separately under the same key.
        /// </summary>
        [ProtoMember(1)]
        public Dictionary<DecodeStreamId, StreamAction> ActionByStreamId { get; set; }

        [ProtoMember(2)]
        public Dictionary<DecodeStreamId, DecodingStreamData> StreamDataByStreamId { get; set; }

        /// <summary>
        /// Same VideoOutData class as the base's HdmiDisplay, so both outputs have one shape.
        /// </summary>
        [ProtoMember(3)]
        public VideoOutData DecoderVideoOut { get; set; }

        [ProtoMember(4)]
        public bool EnableFailsafe { get; set; }

        [ProtoMember(5)]
        public int FailsafeDelay { get; set; }
    }

    /// <summary>
    /// Sent next to the settings in SetSettingsRequest rather than inside them, so settings read
    /// back through ContextData carry no recording user name or password.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class DeviceSettingsExtraData
    {
        [ProtoMember(1)]
        public string RecordingUserName { get; set; }

        [ProtoMember(2)]
        public string RecordingPassword { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class AudioInData
    {
        [ProtoMember(1)]
        public AudioInPort Port { get; set; }

        /// <summary>
        /// AudioSamplingRate and AudioBitrate list their members out of numeric order: At48000HZ is
        /// 0 and At44100HZ is 2, and At192K is 0 while At128K is 2. Their wire values therefore
        /// can't be compared as rates.
        /// </summary>
        [ProtoMember(2)]
        public AudioSamplingRate SamplingRate { get; set; }

        [ProtoMember(3)]
        public AudioBitrate Bitrate { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class CaptureData
    {
        [ProtoMember(1)]
        public AudioInData AudioIn { get; set; }

        /// <summary>
        /// The wire carries the enum member's position, not the number in its name: By5 goes out as
        /// 3 and By30 as 7.
        /// </summary>
        [ProtoMember(2)]
        public CaptureFpsDivider HdmiVideoInFpsDivider { get; set; }

        [ProtoMember(3)]
        public int NoSignalDelay { get; set; }

        [ProtoMember(4)]
        public bool StopCaptureOnInputSignalLoss { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class DecodingStreamData
    {
        [ProtoMember(1)]
        public string StreamAddress { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class EncoderVideoOutData
    {
        [ProtoMember(1)]
        public bool EnableVgaOut { get; set; }

        [ProtoMember(2)]
        public HdmiSignalPath HdmiSignalPath { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class EncodingData
    {
        [ProtoMember(1)]
        public EncodingPreset Preset { get; set; }

        /// <summary>
        /// FromCaptureData or Fixed. FrameSize is sent either way, as a Size reference that may be
        /// null, and nothing here ties the two together.
        /// </summary>
        [ProtoMember(2)]
        public FrameSizeOrigin FrameSizeOrigin { get; set; }

        [ProtoMember(3)]
        public Size FrameSize { get; set; }

        [ProtoMember(4)]
        public GroupOfPictures Gop { get; set; }

        [ProtoMember(5)]
        public RateControl RateControl { get; set; }

        [ProtoMember(6)]
        public int TargetBitrate { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class RS232Data
    {
        [ProtoMember(1)]
        public bool Enable { get; set; }

        /// <summary>
        /// Like the divider, BD9600 travels as 3 and BD115200 as 7, their positions in
        /// RS232BaudRate.
        /// </summary>
        [ProtoMember(2)]
        public RS232BaudRate BaudRate { get; set; }

        [ProtoMember(3)]
        public RS232ParityCheck Parity { get; set; }

        [ProtoMember(4)]
        public RS232DataBitCount DataBits { get; set; }

        [ProtoMember(5)]
        public RS232StopBitCount StopBits { get; set; }

        [ProtoMember(6)]
        public RS232FlowControl FlowControl { get; set; }

        [ProtoMember(7)]
        public string TargetDeviceAddress { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class RS232SettingsData
    {
        [ProtoMember(1)]
        public bool Enable { get; set; }

        [ProtoMember(2)]
        public RS232Mode Mode { get; set; }

        [ProtoMember(3)]
        public RS232BaudRate BaudRate { get; set; }

        [ProtoMember(4)]
        public RS232ParityCheck Parity { get; set; }

        [ProtoMember(5)]
        public RS232DataBitCount DataBits { get; set; }

        [ProtoMember(6)]
        public RS232StopBitCount StopBits { get; set; }

        [ProtoMember(7)]
        public RS232FlowControl FlowControl { get; set; }

        [ProtoMember(8)]
        public string TargetDeviceAddress { get; set; }

        [ProtoMember(9)]
        public RS232TcpMode TcpMode { get; set; }

        [ProtoMember(10)]
        public int TcpPort { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class RecordingData
    {
        [ProtoMember(1)]
        public bool Enable { get; set; }

        [ProtoMember(2)]
        public string Path { get; set; }

        [ProtoMember(3)]
        public string BaseName { get; set; }

        [ProtoMember(4)]
        public int MaxFileDuration { get; set; }

        /// <summary>
        /// IsDelayed, DelayedDuration and DelayedStartTime travel together. Nothing here requires
        /// or clears the last two when IsDelayed is false.
        /// </summary>
        [ProtoMember(5)]
        public bool IsDelayed { get; set; }

        [ProtoMember(6)]
        public int DelayedDuration { get; set; }

        [ProtoMember(7)]
        public SystemTime DelayedStartTime { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class RtspData
    {
        [ProtoMember(1)]
        public string Path { get; set; }

        [ProtoMember(2)]
        public int Port { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class MulticastData
    {
        [ProtoMember(1)]
        public string MulticastIPAddress { get; set; }

        [ProtoMember(2)]
        public int MulticastTimeToLive { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class NetworkConfigData
    {
        [ProtoMember(1)]
        public string AdapterName { get; set; }

        [ProtoMember(2)]
        public string DnsName { get; set; }

        [ProtoMember(3)]
        public string MacAddress { get; set; }

        /// <summary>
        /// The static IPv4 and IPv6 fields still travel when UseDhcp is true; nothing here clears
        /// or checks them, and all addresses stay plain strings.
        /// </summary>
        [ProtoMember(4)]
        public bool UseDhcp { get; set; }

        [ProtoMember(5)]
        public string Ipv4Address { get; set; }

        [ProtoMember(6)]
        public string Ipv4BroadcastAddress { get; set; }

        [ProtoMember(7)]
        public string Ipv4Gateway { get; set; }

        [ProtoMember(8)]
        public string Ipv4NetMask { get; set; }

        [ProtoMember(9)]
        public int Ipv4Metric { get; set; }

        [ProtoMember(10)]
        public string Ipv6Address { get; set; }

        [ProtoMember(11)]
        public string Ipv6NetMask { get; set; }

        [ProtoMember(12)]
        public string Ipv6Gateway { get; set; }

        [ProtoMember(13)]
        public NetworkLinkConfiguration NetworkLinkConfiguration { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class ProcampsData
    {
        [ProtoMember(1)]
        public int Brightness { get; set; }

        [ProtoMember(2)]
        public int Contrast { get; set; }

        [ProtoMember(3)]
        public int Saturation { get; set; }

        [ProtoMember(4)]
        public int Hue { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class VideoOutData
    {
        [ProtoMember(1)]
        public bool Enable { get; set; }

        /// <summary>
        /// UseAttachedMonitorPreferredMode or UseVideoParameters. VideoParameters is carried in
        /// both cases.
        /// </summary>
        [ProtoMember(2)]
        public DisplayModeOrigin ModeOrigin { get; set; }

        [ProtoMember(3)]
        public VideoParameters VideoParameters { get; set; }

        [ProtoMember(4)]
        public ProcampsData Procamps { get; set; }

        [ProtoMember(5)]
        public DisplayScaling Scaling { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class RateControl
    {
        /// <summary>
        /// Six QP bounds, a minimum and a maximum for each of I, P and B frames. No
        /// minimum-below-maximum rule is enforced here.
        /// </summary>
        [ProtoMember(1)]
        public int QPMinI { get; set; }

        [ProtoMember(2)]
        public int QPMaxI { get; set; }

        [ProtoMember(3)]
        public int QPMinP { get; set; }

        [ProtoMember(4)]
        public int QPMaxP { get; set; }

        [ProtoMember(5)]
        public int QPMinB { get; set; }

        [ProtoMember(6)]
        public int QPMaxB { get; set; }

        [ProtoMember(7)]
        public bool AllowFrameSkipping { get; set; }

        [ProtoMember(8)]
        public bool AllowFillingBits { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class GroupOfPictures
    {
        [ProtoMember(1)]
        public int IFrameInterval { get; set; }

        [ProtoMember(2)]
        public int PFrameInterval { get; set; }
    }
}
