namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client", IncludeInSchema=false)]
    public enum FdiVariantType {
        
        /// <remarks/>
        Boolean,
        
        /// <remarks/>
        Date,
        
        /// <remarks/>
        DateTime,
        
        /// <remarks/>
        Double,
        
        /// <remarks/>
        Duration,
        
        /// <remarks/>
        Float,
        
        /// <remarks/>
        Integer,
        
        /// <remarks/>
        String,
        
        /// <remarks/>
        Time,
        
        /// <remarks/>
        UnsignedInteger,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        NotSpecified,
    }
}
