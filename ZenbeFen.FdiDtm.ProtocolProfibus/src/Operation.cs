using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.ProtocolProfibus
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS")]
    public enum Operation {
        
        /// <remarks/>
        READ,
        
        /// <remarks/>
        WRITE,
    }
}
