#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.SerializableAttribute()]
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
    }
}

#pragma warning restore 1591
