// The wire enums of this reference, written with the member names and values of Garvevik.Common.
namespace Garvevik.WebReferences.DeviceWebServiceReference {
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum VideoOutPort {
        
        Hdmi = 0,
        
        Vga = 1,
        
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
        
        PortPresent = 512,
        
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
        
        HuePresent = 8,
    }
}
