namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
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
