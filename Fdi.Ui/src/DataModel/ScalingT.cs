namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public enum ScalingT {
        
        /// <remarks/>
        Linear,
        
        /// <remarks/>
        Logarithmic,
    }
}
