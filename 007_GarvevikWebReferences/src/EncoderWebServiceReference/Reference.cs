namespace Garvevik.WebReferences.EncoderWebServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class NetworkInfoData {
        
        private string adapterNameField;
        
        private string dnsNameField;
        
        private string macAddressField;
        
        private bool dhcpStateField;
        
        private string iPv4AddressField;
        
        private string iPv4BroadcastAddressField;
        
        private string iPv4GatewayField;
        
        private string iPv4NetMaskField;
        
        private int iPv4MetricField;
        
        private string iPv6AddressField;
        
        private string iPv6NetMaskField;
        
        private string iPv6GatewayField;
        
        private bool isDirtyField;
        
        public string AdapterName {
            get {
                return this.adapterNameField;
            }
            set {
                this.adapterNameField = value;
            }
        }
        
        public string DnsName {
            get {
                return this.dnsNameField;
            }
            set {
                this.dnsNameField = value;
            }
        }
        
        public string MacAddress {
            get {
                return this.macAddressField;
            }
            set {
                this.macAddressField = value;
            }
        }
        
        public bool DhcpState {
            get {
                return this.dhcpStateField;
            }
            set {
                this.dhcpStateField = value;
            }
        }
        
        public string IPv4Address {
            get {
                return this.iPv4AddressField;
            }
            set {
                this.iPv4AddressField = value;
            }
        }
        
        public string IPv4BroadcastAddress {
            get {
                return this.iPv4BroadcastAddressField;
            }
            set {
                this.iPv4BroadcastAddressField = value;
            }
        }
        
        public string IPv4Gateway {
            get {
                return this.iPv4GatewayField;
            }
            set {
                this.iPv4GatewayField = value;
            }
        }
        
        public string IPv4NetMask {
            get {
                return this.iPv4NetMaskField;
            }
            set {
                this.iPv4NetMaskField = value;
            }
        }
        
        public int IPv4Metric {
            get {
                return this.iPv4MetricField;
            }
            set {
                this.iPv4MetricField = value;
            }
        }
        
        public string IPv6Address {
            get {
                return this.iPv6AddressField;
            }
            set {
                this.iPv6AddressField = value;
            }
        }
        
        public string IPv6NetMask {
            get {
                return this.iPv6NetMaskField;
            }
            set {
                this.iPv6NetMaskField = value;
            }
        }
        
        public string IPv6Gateway {
            get {
                return this.iPv6GatewayField;
            }
            set {
                this.iPv6GatewayField = value;
            }
        }
        
        public bool IsDirty {
            get {
                return this.isDirtyField;
            }
            set {
                this.isDirtyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class AudioPlaybackParameters {
        
        private AudioOutPort portField;
        
        private bool enableField;
        
        private uint volumeField;
        
        private bool muteField;
        
        private AudioPlaybackParameterPresence parametersPresentsField;
        
        public AudioOutPort Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
        
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        
        public uint Volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }
        
        public bool Mute {
            get {
                return this.muteField;
            }
            set {
                this.muteField = value;
            }
        }
        
        public AudioPlaybackParameterPresence ParametersPresents {
            get {
                return this.parametersPresentsField;
            }
            set {
                this.parametersPresentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class ProcAmp {
        
        private ProcAmpPresence presenceField;
        
        private uint brightnessField;
        
        private uint contrastField;
        
        private uint saturationField;
        
        private int hueField;
        
        public ProcAmpPresence Presence {
            get {
                return this.presenceField;
            }
            set {
                this.presenceField = value;
            }
        }
        
        public uint Brightness {
            get {
                return this.brightnessField;
            }
            set {
                this.brightnessField = value;
            }
        }
        
        public uint Contrast {
            get {
                return this.contrastField;
            }
            set {
                this.contrastField = value;
            }
        }
        
        public uint Saturation {
            get {
                return this.saturationField;
            }
            set {
                this.saturationField = value;
            }
        }
        
        public int Hue {
            get {
                return this.hueField;
            }
            set {
                this.hueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class VideoParameters {
        
        private VideoMode modeField;
        
        private uint pixelClockField;
        
        private uint horizontalFrontPorchField;
        
        private uint horizontalBackPorchField;
        
        private uint horizontalSyncField;
        
        private uint verticalFrontPorchField;
        
        private uint verticalBackPorchField;
        
        private uint verticalSyncField;
        
        public VideoMode Mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public uint PixelClock {
            get {
                return this.pixelClockField;
            }
            set {
                this.pixelClockField = value;
            }
        }
        
        public uint HorizontalFrontPorch {
            get {
                return this.horizontalFrontPorchField;
            }
            set {
                this.horizontalFrontPorchField = value;
            }
        }
        
        public uint HorizontalBackPorch {
            get {
                return this.horizontalBackPorchField;
            }
            set {
                this.horizontalBackPorchField = value;
            }
        }
        
        public uint HorizontalSync {
            get {
                return this.horizontalSyncField;
            }
            set {
                this.horizontalSyncField = value;
            }
        }
        
        public uint VerticalFrontPorch {
            get {
                return this.verticalFrontPorchField;
            }
            set {
                this.verticalFrontPorchField = value;
            }
        }
        
        public uint VerticalBackPorch {
            get {
                return this.verticalBackPorchField;
            }
            set {
                this.verticalBackPorchField = value;
            }
        }
        
        public uint VerticalSync {
            get {
                return this.verticalSyncField;
            }
            set {
                this.verticalSyncField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class VideoMode {
        
        private Size frameSizeField;
        
        private uint frameRateField;
        
        private bool interlacedField;
        
        public Size FrameSize {
            get {
                return this.frameSizeField;
            }
            set {
                this.frameSizeField = value;
            }
        }
        
        public uint FrameRate {
            get {
                return this.frameRateField;
            }
            set {
                this.frameRateField = value;
            }
        }
        
        public bool Interlaced {
            get {
                return this.interlacedField;
            }
            set {
                this.interlacedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class Size {
        
        private uint widthField;
        
        private uint heightField;
        
        public uint Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
        
        public uint Height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class DisplayParameters {
        
        private VideoOutPort portField;
        
        private bool enableField;
        
        private bool usePreferredModeField;
        
        private VideoParameters videoParamField;
        
        private ProcAmp procAmpField;
        
        private Scaling scalingTypeField;
        
        private Pivot pivotField;
        
        private Flip flipField;
        
        private PresentDisplayParameters parametersPresentsField;
        
        public VideoOutPort Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
        
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        
        public bool UsePreferredMode {
            get {
                return this.usePreferredModeField;
            }
            set {
                this.usePreferredModeField = value;
            }
        }
        
        public VideoParameters VideoParam {
            get {
                return this.videoParamField;
            }
            set {
                this.videoParamField = value;
            }
        }
        
        public ProcAmp ProcAmp {
            get {
                return this.procAmpField;
            }
            set {
                this.procAmpField = value;
            }
        }
        
        public Scaling ScalingType {
            get {
                return this.scalingTypeField;
            }
            set {
                this.scalingTypeField = value;
            }
        }
        
        public Pivot Pivot {
            get {
                return this.pivotField;
            }
            set {
                this.pivotField = value;
            }
        }
        
        public Flip Flip {
            get {
                return this.flipField;
            }
            set {
                this.flipField = value;
            }
        }
        
        public PresentDisplayParameters ParametersPresents {
            get {
                return this.parametersPresentsField;
            }
            set {
                this.parametersPresentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class AllParameters {
        
        private EncodingParameters encodingParametersField;
        
        private AudioCaptureParameters audioCaptureParametersField;
        
        private VideoCaptureParameters videoCaptureParametersField;
        
        private bool passThroughModeEnabledField;
        
        private DisplayParameters hdmiDisplayParamField;
        
        private DisplayParameters vgaDisplayParamField;
        
        private AudioPlaybackParameters hdmiAudioPlaybackField;
        
        private AudioPlaybackParameters analogAudioPlaybackField;
        
        private NetworkInfoData[] networkInterfacesField;
        
        private string friendlyNameField;
        
        public EncodingParameters EncodingParameters {
            get {
                return this.encodingParametersField;
            }
            set {
                this.encodingParametersField = value;
            }
        }
        
        public AudioCaptureParameters AudioCaptureParameters {
            get {
                return this.audioCaptureParametersField;
            }
            set {
                this.audioCaptureParametersField = value;
            }
        }
        
        public VideoCaptureParameters VideoCaptureParameters {
            get {
                return this.videoCaptureParametersField;
            }
            set {
                this.videoCaptureParametersField = value;
            }
        }
        
        public bool PassThroughModeEnabled {
            get {
                return this.passThroughModeEnabledField;
            }
            set {
                this.passThroughModeEnabledField = value;
            }
        }
        
        public DisplayParameters HdmiDisplayParam {
            get {
                return this.hdmiDisplayParamField;
            }
            set {
                this.hdmiDisplayParamField = value;
            }
        }
        
        public DisplayParameters VgaDisplayParam {
            get {
                return this.vgaDisplayParamField;
            }
            set {
                this.vgaDisplayParamField = value;
            }
        }
        
        public AudioPlaybackParameters HdmiAudioPlayback {
            get {
                return this.hdmiAudioPlaybackField;
            }
            set {
                this.hdmiAudioPlaybackField = value;
            }
        }
        
        public AudioPlaybackParameters AnalogAudioPlayback {
            get {
                return this.analogAudioPlaybackField;
            }
            set {
                this.analogAudioPlaybackField = value;
            }
        }
        
        public NetworkInfoData[] NetworkInterfaces {
            get {
                return this.networkInterfacesField;
            }
            set {
                this.networkInterfacesField = value;
            }
        }
        
        public string FriendlyName {
            get {
                return this.friendlyNameField;
            }
            set {
                this.friendlyNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class EncodingParameters {
        
        private bool useCaptureSizeField;
        
        private Size frameSizeField;
        
        private uint minTargetBitrateField;
        
        private uint maxTargetBitrateField;
        
        private uint targetBitrateField;
        
        private EncodingPreset encodingPresetField;
        
        private GroupOfPictures gopField;
        
        private RateControlParam rateControlField;
        
        private uint multicastTtlField;
        
        private int multicastAddressField;
        
        private PresentEncodingParameters parametersPresentsField;
        
        public bool UseCaptureSize {
            get {
                return this.useCaptureSizeField;
            }
            set {
                this.useCaptureSizeField = value;
            }
        }
        
        public Size FrameSize {
            get {
                return this.frameSizeField;
            }
            set {
                this.frameSizeField = value;
            }
        }
        
        public uint MinTargetBitrate {
            get {
                return this.minTargetBitrateField;
            }
            set {
                this.minTargetBitrateField = value;
            }
        }
        
        public uint MaxTargetBitrate {
            get {
                return this.maxTargetBitrateField;
            }
            set {
                this.maxTargetBitrateField = value;
            }
        }
        
        public uint TargetBitrate {
            get {
                return this.targetBitrateField;
            }
            set {
                this.targetBitrateField = value;
            }
        }
        
        public EncodingPreset EncodingPreset {
            get {
                return this.encodingPresetField;
            }
            set {
                this.encodingPresetField = value;
            }
        }
        
        public GroupOfPictures Gop {
            get {
                return this.gopField;
            }
            set {
                this.gopField = value;
            }
        }
        
        public RateControlParam RateControl {
            get {
                return this.rateControlField;
            }
            set {
                this.rateControlField = value;
            }
        }
        
        public uint MulticastTtl {
            get {
                return this.multicastTtlField;
            }
            set {
                this.multicastTtlField = value;
            }
        }
        
        public int MulticastAddress {
            get {
                return this.multicastAddressField;
            }
            set {
                this.multicastAddressField = value;
            }
        }
        
        public PresentEncodingParameters ParametersPresents {
            get {
                return this.parametersPresentsField;
            }
            set {
                this.parametersPresentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class GroupOfPictures {
        
        private uint iFrameIntervalField;
        
        private uint pFrameIntervalField;
        
        public uint IFrameInterval {
            get {
                return this.iFrameIntervalField;
            }
            set {
                this.iFrameIntervalField = value;
            }
        }
        
        public uint PFrameInterval {
            get {
                return this.pFrameIntervalField;
            }
            set {
                this.pFrameIntervalField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class RateControlParam {
        
        private bool enableField;
        
        private uint qPMinIField;
        
        private uint qPMaxIField;
        
        private uint qPMinPField;
        
        private uint qPMaxPField;
        
        private uint qPMinBField;
        
        private uint qPMaxBField;
        
        private bool skipFrameField;
        
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        
        public uint QPMinI {
            get {
                return this.qPMinIField;
            }
            set {
                this.qPMinIField = value;
            }
        }
        
        public uint QPMaxI {
            get {
                return this.qPMaxIField;
            }
            set {
                this.qPMaxIField = value;
            }
        }
        
        public uint QPMinP {
            get {
                return this.qPMinPField;
            }
            set {
                this.qPMinPField = value;
            }
        }
        
        public uint QPMaxP {
            get {
                return this.qPMaxPField;
            }
            set {
                this.qPMaxPField = value;
            }
        }
        
        public uint QPMinB {
            get {
                return this.qPMinBField;
            }
            set {
                this.qPMinBField = value;
            }
        }
        
        public uint QPMaxB {
            get {
                return this.qPMaxBField;
            }
            set {
                this.qPMaxBField = value;
            }
        }
        
        public bool SkipFrame {
            get {
                return this.skipFrameField;
            }
            set {
                this.skipFrameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class AudioCaptureParameters {
        
        private AudioInPort portField;
        
        private AudioBitrate bitrateField;
        
        private AudioSamplingRate samplingRateField;
        
        private PresentAudioCaptureParameters parametersPresentsField;
        
        public AudioInPort Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
        
        public AudioBitrate Bitrate {
            get {
                return this.bitrateField;
            }
            set {
                this.bitrateField = value;
            }
        }
        
        public AudioSamplingRate SamplingRate {
            get {
                return this.samplingRateField;
            }
            set {
                this.samplingRateField = value;
            }
        }
        
        public PresentAudioCaptureParameters ParametersPresents {
            get {
                return this.parametersPresentsField;
            }
            set {
                this.parametersPresentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class VideoCaptureParameters {
        
        private VideoInPort portField;
        
        private CaptureFpsDiv fpsDivisorField;
        
        private PresentVideoCaptureParameters parametersPresentsField;
        
        public VideoInPort Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
        
        public CaptureFpsDiv FpsDivisor {
            get {
                return this.fpsDivisorField;
            }
            set {
                this.fpsDivisorField = value;
            }
        }
        
        public PresentVideoCaptureParameters ParametersPresents {
            get {
                return this.parametersPresentsField;
            }
            set {
                this.parametersPresentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class GeneralInfo {
        
        private string firmwareRevisionField;
        
        private string serialNumberField;
        
        private DeviceType deviceTypeField;
        
        public string FirmwareRevision {
            get {
                return this.firmwareRevisionField;
            }
            set {
                this.firmwareRevisionField = value;
            }
        }
        
        public string SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        public DeviceType DeviceType {
            get {
                return this.deviceTypeField;
            }
            set {
                this.deviceTypeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class AllInfo {
        
        private GeneralInfo generalInfoField;
        
        private EncodingInfo encodingInfoField;
        
        private bool videoInputDetectedField;
        
        private VideoMode videoInputModeField;
        
        public GeneralInfo GeneralInfo {
            get {
                return this.generalInfoField;
            }
            set {
                this.generalInfoField = value;
            }
        }
        
        public EncodingInfo EncodingInfo {
            get {
                return this.encodingInfoField;
            }
            set {
                this.encodingInfoField = value;
            }
        }
        
        public bool VideoInputDetected {
            get {
                return this.videoInputDetectedField;
            }
            set {
                this.videoInputDetectedField = value;
            }
        }
        
        public VideoMode VideoInputMode {
            get {
                return this.videoInputModeField;
            }
            set {
                this.videoInputModeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class EncodingInfo {
        
        private EncoderState stateField;
        
        private string streamAddressField;
        
        public EncoderState State {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        public string StreamAddress {
            get {
                return this.streamAddressField;
            }
            set {
                this.streamAddressField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class AudioCaptureParam {
        
        private AudioInPort portField;
        
        private AudioBitrate bitrateField;
        
        private AudioSamplingRate samplingRateField;
        
        public AudioInPort Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
        
        public AudioBitrate Bitrate {
            get {
                return this.bitrateField;
            }
            set {
                this.bitrateField = value;
            }
        }
        
        public AudioSamplingRate SamplingRate {
            get {
                return this.samplingRateField;
            }
            set {
                this.samplingRateField = value;
            }
        }
    }
}
