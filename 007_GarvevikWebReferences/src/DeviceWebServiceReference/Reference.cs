#pragma warning disable 1591

namespace Garvevik.WebReferences.DeviceWebServiceReference {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    // The Encoder reference holds the fullest copy of these wire types; DisplayParameters here uses them.
    using VideoMode = Garvevik.WebReferences.EncoderWebServiceReference.VideoMode;
    using VideoOutPort = Garvevik.WebReferences.EncoderWebServiceReference.VideoOutPort;
    using Scaling = Garvevik.WebReferences.EncoderWebServiceReference.Scaling;
    using Pivot = Garvevik.WebReferences.EncoderWebServiceReference.Pivot;
    using Flip = Garvevik.WebReferences.EncoderWebServiceReference.Flip;
    using PresentDisplayParameters = Garvevik.WebReferences.EncoderWebServiceReference.PresentDisplayParameters;
    using ProcAmpPresence = Garvevik.WebReferences.EncoderWebServiceReference.ProcAmpPresence;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public class RawAuditEntryPair {
        
        private byte[] headerDataField;
        
        private byte[] eventDataField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] HeaderData {
            get {
                return this.headerDataField;
            }
            set {
                this.headerDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] EventData {
            get {
                return this.eventDataField;
            }
            set {
                this.eventDataField = value;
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
}

#pragma warning restore 1591
