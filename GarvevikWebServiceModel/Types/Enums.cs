using System;

namespace Garvevik.Types
{
    /// <summary>
    /// Kind of device, from its context (Info type) or its UPnP model name.
    /// </summary>
    public enum DeviceType
    {
        Unknown,
        Encoder,
        Decoder
    }

    /// <summary>
    /// Result values a device call can give. Names (and values) are those of
    /// ValtaNix.Core.ResultValue, which the service maps to by name.
    /// </summary>
    public enum ResultValue
    {
        Success,
        Fail,
        FailInvalidArgument,
        FailDeviceNotFound,
        FailBadCredentials,
        FailWebService,
        FailSendTimeout,
        FailProtobufSerialization,
        FailHttpResponse,
        InvalidParameters
    }

    /// <summary>
    /// Part that produced a result. Names (and values) are those of ValtaNix.Core.ResultSource.
    /// </summary>
    public enum ResultSource
    {
        Unknown,
        Core,
        ControlService,
        WebService,
        FileTransfer,
        UpgradeProcessor,
        Device
    }

    /// <summary>
    /// Role of a user on the device. Names (and values) are those of ValtaNix.Core.UserRole.
    /// </summary>
    public enum UserRole
    {
        Undefined,
        Guest,
        Observer,
        Installator,
        Administrator
    }

    // The enums below are those of ValtaNix.Core with the same names and values, used by the
    // info, settings and statistics twins.

    public enum StreamAction
    {
        Stop,
        Start,
        Play
    }

    public enum DecodeStreamId
    {
        StreamIdNone,
        Stream1
    }

    public enum DecoderState
    {
        Idle,
        Initializing,
        Ready,
        Waiting,
        TryConnecting,
        Connecting,
        Decoding,
        LocalDecoding,
        Failsafe,
        Recovering,
        Error
    }

    public enum EncoderState
    {
        Idle,
        Initializing,
        Ready,
        AwaitingConnection,
        Encoding,
        Recording,
        Recovering
    }

    public enum DisplayModeOrigin
    {
        UseAttachedMonitorPreferredMode,
        UseVideoParameters
    }

    public enum DisplayScaling
    {
        Center,
        Fill,
        Stretch
    }

    public enum CaptureFpsDivider
    {
        By1,
        By2,
        By3,
        By5,
        By6,
        By10,
        By15,
        By30
    }

    public enum EncodingPreset
    {
        BetterSpeed,
        Balanced,
        BetterQuality
    }

    public enum FrameSizeOrigin
    {
        FromCaptureData,
        Fixed
    }

    public enum HdmiSignalPath
    {
        Pt,
        Eo
    }

    public enum AudioBitrate
    {
        At192K,
        At96K,
        At128K,
        At256K
    }

    public enum AudioSamplingRate
    {
        At48000HZ,
        At32000HZ,
        At44100HZ
    }

    public enum AudioInPort
    {
        None,
        Analog,
        Hdmi
    }

    public enum NetworkLinkConfiguration
    {
        Automatic,
        FullDuplex10Mbps,
        HalfDuplex10Mbps
    }

    public enum NetworkDuplex
    {
        Half,
        Full
    }

    public enum RS232BaudRate
    {
        BD1200,
        BD2400,
        BD4800,
        BD9600,
        BD19200,
        BD38400,
        BD57600,
        BD115200
    }

    public enum RS232DataBitCount
    {
        Five,
        Six,
        Seven,
        Eight
    }

    public enum RS232StopBitCount
    {
        One,
        Two
    }

    public enum RS232ParityCheck
    {
        None,
        Even,
        Odd
    }

    public enum RS232FlowControl
    {
        None,
        Hardware,
        Software
    }

    public enum RS232Mode
    {
        Undefined,
        Conduit,
        Tcp
    }

    public enum RS232TcpMode
    {
        Server,
        Client
    }
}
