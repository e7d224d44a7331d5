// VideoMode and Size as in the Encoder reference, which holds the fullest copy; DisplayParameters here uses them.
namespace Garvevik.WebReferences.DeviceWebServiceReference {
    
    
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
}
