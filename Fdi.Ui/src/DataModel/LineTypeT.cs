namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public enum LineTypeT {
        
        /// <remarks/>
        Data,
        
        /// <remarks/>
        Data0,
        
        /// <remarks/>
        Data1,
        
        /// <remarks/>
        Data2,
        
        /// <remarks/>
        Data3,
        
        /// <remarks/>
        Data4,
        
        /// <remarks/>
        Data5,
        
        /// <remarks/>
        Data6,
        
        /// <remarks/>
        Data7,
        
        /// <remarks/>
        Data8,
        
        /// <remarks/>
        Data9,
        
        /// <remarks/>
        LowLimit,
        
        /// <remarks/>
        LowLowLimit,
        
        /// <remarks/>
        HighLimit,
        
        /// <remarks/>
        HighHighLimit,
        
        /// <remarks/>
        Transparent,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        NoneNoLine,
    }
}
