#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.SerializableAttribute()]
    public enum SizeT {
        
        /// <remarks/>
        XXX_SMALL,
        
        /// <remarks/>
        XX_SMALL,
        
        /// <remarks/>
        X_SMALL,
        
        /// <remarks/>
        SMALL,
        
        /// <remarks/>
        MEDIUM,
        
        /// <remarks/>
        LARGE,
        
        /// <remarks/>
        X_LARGE,
        
        /// <remarks/>
        XX_LARGE,
    }
}

#pragma warning restore 1591
