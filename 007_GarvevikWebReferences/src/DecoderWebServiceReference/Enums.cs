// The wire enums of this reference, written with the member names and values of Garvevik.Decoder.Common.
namespace Garvevik.WebReferences.DecoderWebServiceReference {
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://MatroxWebService.org/")]
    public enum DecoderState {
        
        Initializing = 0,
    }
}
