/*
 * Declares the shared enumerations for audit entry identifiers, device, file and process states,
 * operation result codes, scaling modes, network info selectors and user actions. Two of them are
 * bit-flag masks that record which optional audio or display parameters are set. The rest are
 * plain value lists.
 */
#pragma warning disable 108

namespace Garvevik.Common
{
    using System;


    /// <summary>
    /// Each member is a single bit, so members combine with bitwise OR; AllPresent is 1|2|4|8 = 15.
    /// </summary>
    [Flags]
    public enum AudioPlaybackParameterPresence
    {
        None = 0,
        EnablePresent = 1,
        VolumePresent = 2,
        MutePresent = 4,
        PortPresent = 8,
        AllPresent = 15,
    }


    public enum CommonAuditEntryId
    {
        None = 0,
        FriendlyNameAuditEntry = 1,
        NetworkNameAuditEntry = 2,
        OutputModeAuditEntry = 3,
        WatchdogAuditEntry = 4,
        MediaFileAuditEntry = 5,
        BrightnessAuditEntry = 6,
        ContrastAuditEntry = 7,
        HueAuditEntry = 8,
        SaturationAuditEntry = 9,
        AudioPlaybackParametersAuditEntry = 10,
        VideoOutputAuditEntry = 11,
        DisplayParametersAuditEntry = 12,
        RebootDeviceAuditEntry = 13,
    }


    /// <summary>
    /// Values other than None start at 1001 and so never coincide with a CommonAuditEntryId value,
    /// whose non-zero range is 1–13.
    /// </summary>
    public enum DecoderAuditEntryId
    {
        None = 0,
        DecodingStateAuditEntry = 1001,
        DecodingParametersAuditEntry = 1002,
        DecodingStatisticsEntry = 1003,
        PlayingStatisticsEntry = 1004,
    }


    /// <summary>
    /// Denotes the playing state of a device.
    /// </summary>
    public enum DevicePlayingState
    {
        Null = 0,
        Ready = 1,
        Paused = 2,
        Playing = 3,
        /// <summary>
        /// Lost stands outside the 0–3 sequence of the other states.
        /// </summary>
        Lost = 9999,
    }


    /// <summary>
    ///  Denotes the state of the file.
    /// </summary>
    public enum FileState : byte
    {
        Unknown = 0,
        FileRemoved = 1,
        FileRenamed = 2,
    }


    /// <summary>
    ///  Denotes the state of the  process that is being monitored.
    /// </summary>
    public enum MonitoredProcessState
    {
        Unknown = 0,
        Crashed = 1,
        Hung = 2,
    }


    /// <summary>
    /// No member marks "none", so a default-initialized value reads as IPv4Address.
    /// </summary>
    public enum NetworkInfoItem
    {
        IPv4Address = 0,
        IPv4NetMask = 1,
        IPv4Gateway = 2,
        IPv4Broadcast = 3,
        IPv6Address = 4,
        IPv6NetMask = 5,
        IPv6Gateway = 6,
    }


    [Flags]
    public enum PresentDisplayParameters
    {
        None = 0,
        EnablePresent = 1,
        UsePreferredModePresent = 2,
        VideoParamsPresent = 4,
        ProcAmpsPresent = 8,
        ScalingPresent = 16,
        PivotPresent = 32,
        FlipPresent = 64,
        PortPresent = 512,
        /// <summary>
        /// 1+2+4+8+16+32+64+512 = 639, so bits 128 and 256 are not part of AllPresent.
        /// </summary>
        AllPresent = 639,
    }


    public enum ResultValue
    {
        /// <summary>
        /// Zero is the default of an enum field, so an unset result reads as InvalidValue, never
        /// Success.
        /// </summary>
        InvalidValue = 0,
        Success = 1,
        OperationFailed = 2,
        InvalidParameters = 3,
        LowLevelError = 4,
        RemotingInitFailed = 5,
        RemotingFailed = 6,
        SoapError = 7,
        WebConversionFailed = 8,
        LookupFailed = 9,
        WebServiceCallFailed = 10,
        WebServiceCallTimedOut = 11,
        AuthenticationFailed = 12,
        WebProtocolError = 13,
    }


    public enum Scaling
    {
        Center = 0,
        Fill = 1,
        Fit = 2,
    }


    public enum UserAction
    {
        Unknown = 0,
        Stop = 1,
        Start = 2,
    }


    /// <summary>
    /// The different types of device. 
    /// </summary>
    public enum DeviceType
    {
        Unknown = 0,
        Encoder = 1,
        Decoder = 2,
    }
}
