namespace ZenbeFen.FdiDtm.ProtocolProfinet {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PI/FDI/2012/PROFILE/PROFINET")]
    public enum OperationT {
        
        /// <remarks/>
        READ,
        
        /// <remarks/>
        WRITE,
    }
}
