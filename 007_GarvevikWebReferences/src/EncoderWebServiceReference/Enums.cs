// The wire enums of this reference, written with the member names and values of Garvevik.Common and Garvevik.Encoder.Common.
namespace Garvevik.WebReferences.EncoderWebServiceReference {
    
    
    /// <summary>
    /// XmlSerializer writes enum values by member name, so renaming a member changes the wire text
    /// even when its number stays the same.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum VideoOutPort {
        
        Hdmi = 0,
        
        Vga = 1,
        
        /// <summary>
        /// Count equals the number of real ports before it (Hdmi and Vga). Nil = -1 lies outside 0
        /// to Count - 1, so neither Count nor Nil is a real port.
        /// </summary>
        Count = 2,
        
        Nil = -1,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum Scaling {
        
        Center = 0,
        
        Fill = 1,
        
        Fit = 2,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum Pivot {
        
        None = 0,
        
        /// <summary>
        /// Each value is the rotation angle itself, e.g. By270Degrees is 270, so these are not 0 to
        /// 3 indexes.
        /// </summary>
        By90Degrees = 90,
        
        By180Degrees = 180,
        
        By270Degrees = 270,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum Flip {
        
        None = 0,
        
        Horizontal = 1,
        
        Vertical = 2,
        
        /// <summary>
        /// BothAxis = 3 equals Horizontal | Vertical (1 | 2), though this enum has no Flags
        /// attribute.
        /// </summary>
        BothAxis = 3,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    [System.FlagsAttribute()]
    public enum PresentDisplayParameters {
        
        None = 0,
        
        EnablePresent = 1,
        
        UsePreferredModePresent = 2,
        
        VideoParamsPresent = 4,
        
        ProcAmpsPresent = 8,
        
        ScalingPresent = 16,
        
        PivotPresent = 32,
        
        FlipPresent = 64,
        
        /// <summary>
        /// Values 128 and 256 are unused, so PortPresent skips to 512.
        /// </summary>
        PortPresent = 512,
        
        /// <summary>
        /// AllPresent is every named bit: 1 + 2 + 4 + 8 + 16 + 32 + 64 + 512 = 639.
        /// </summary>
        AllPresent = 639,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    [System.FlagsAttribute()]
    public enum ProcAmpPresence {
        
        None = 0,
        
        BrightnessPresent = 1,
        
        ContrastPresent = 2,
        
        SaturationPresent = 4,
        
        /// <summary>
        /// There is no AllPresent member here; all four bits together make 15.
        /// </summary>
        HuePresent = 8,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum AudioOutPort {
        
        Hdmi = 0,
        
        Analog = 1,
        
        /// <summary>
        /// This follows the same Count and Nil pattern as VideoOutPort: two real ports, and Nil =
        /// -1 for none.
        /// </summary>
        Count = 2,
        
        Nil = -1,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    [System.FlagsAttribute()]
    public enum AudioPlaybackParameterPresence {
        
        None = 0,
        
        EnablePresent = 1,
        
        VolumePresent = 2,
        
        MutePresent = 4,
        
        PortPresent = 8,
        
        /// <summary>
        /// AllPresent = 1 | 2 | 4 | 8 = 15.
        /// </summary>
        AllPresent = 15,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum EncodingPreset {
        
        BetterSpeed = 0,
        
        BetterQuality = 1,
        
        UserDefined = 2,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    [System.FlagsAttribute()]
    public enum PresentEncodingParameters {
        
        None = 0,
        
        UseCaptureSizePresent = 1,
        
        FrameSizePresent = 2,
        
        TargetBitratePresent = 4,
        
        EncodingPresetPresent = 8,
        
        GopPresent = 16,
        
        RateControlPresent = 32,
        
        MulticastAddressPresent = 64,
        
        MulticastTtlPresent = 128,
        
        /// <summary>
        /// AllPresent sets all eight bits from 1 to 128, 255 in total.
        /// </summary>
        AllPresent = 255,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum AudioInPort {
        
        Hdmi = 0,
        
        Analog = 1,
        
        /// <summary>
        /// This follows the same Count and Nil pattern: Hdmi and Analog are the two real inputs.
        /// </summary>
        Count = 2,
        
        Nil = -1,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum AudioBitrate {
        
        /// <summary>
        /// Values are the rates in bits per second, 96000 for Bitrate96K. With no zero member, a
        /// default-initialized AudioBitrate holds 0, which names no member.
        /// </summary>
        Bitrate96K = 96000,
        
        Bitrate128K = 128000,
        
        Bitrate192K = 192000,
        
        Bitrate256K = 256000,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum AudioSamplingRate {
        
        /// <summary>
        /// Values are in hertz, e.g. 44100. Again there is no zero member, so
        /// default(AudioSamplingRate) names none.
        /// </summary>
        SamplingRate32000HZ = 32000,
        
        SamplingRate44100HZ = 44100,
        
        SamplingRate48000HZ = 48000,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    [System.FlagsAttribute()]
    public enum PresentAudioCaptureParameters {
        
        /// <summary>
        /// Only None is named, so any nonzero value has no named flag.
        /// </summary>
        None = 0,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum VideoInPort {
        
        Hdmi = 0,
        
        /// <summary>
        /// Count = 1 because Hdmi is the only real input port.
        /// </summary>
        Count = 1,
        
        Nil = -1,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum CaptureFpsDiv {
        
        /// <summary>
        /// Each value is the divider itself, e.g. Div15 is 15. Only the listed divisors exist
        /// (there is no Div4), and default(CaptureFpsDiv) is 0, which names no member.
        /// </summary>
        Div1 = 1,
        
        Div2 = 2,
        
        Div3 = 3,
        
        Div5 = 5,
        
        Div6 = 6,
        
        Div10 = 10,
        
        Div15 = 15,
        
        Div30 = 30,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    [System.FlagsAttribute()]
    public enum PresentVideoCaptureParameters {
        
        None = 0,
        
        PortPresent = 1,
        
        FpsDivisorPresent = 2,
        
        /// <summary>
        /// AllPresent = PortPresent | FpsDivisorPresent = 1 | 2 = 3.
        /// </summary>
        AllPresent = 3,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum DeviceType {
        
        /// <summary>
        /// Unknown = 0 is also what a default-initialized DeviceType holds.
        /// </summary>
        Unknown = 0,
        
        Encoder = 1,
        
        Decoder = 2,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum EncoderState {
        
        Initializing = 0,
    }
}
