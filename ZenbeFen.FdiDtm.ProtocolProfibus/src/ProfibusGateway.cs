using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.ProtocolProfibus
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS")]
[System.Xml.Serialization.XmlRootAttribute("Network", Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS", IsNullable=false)]
public class ProfibusNetwork {
    
    [System.Xml.Serialization.XmlElementAttribute("ConnectionPoint")]
    public ProfibusConnectionPoint[] ConnectionPoint {
        get;
        set;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS")]
public class ProfibusConnectionPoint {
    
    public ProfibusIdentification Identification {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte Address {
        get;
        set;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS")]
public class ProfibusIdentification {
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort Ident_Number {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort MANUFACTURER_ID {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool MANUFACTURER_IDSpecified {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ORDER_ID {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string SERIAL_NUMBER {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort HARDWARE_REVISION {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool HARDWARE_REVISIONSpecified {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string SOFTWARE_REVISION {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort REV_COUNTER {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool REV_COUNTERSpecified {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort PROFILE_ID {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool PROFILE_IDSpecified {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort PROFILE_SPECIFIC_TYPE {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool PROFILE_SPECIFIC_TYPESpecified {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string IM_VERSION {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort IM_SUPPORTED {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool IM_SUPPORTEDSpecified {
        get;
        set;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS")]
[System.Xml.Serialization.XmlRootAttribute("sendData", Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS", IsNullable=false)]
public class ProfibusTransferSendData {
    
    [System.Xml.Serialization.XmlAttributeAttribute("OPERATION")]
    public Operation Operation {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("SLOT")]
    public ushort Slot {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("INDEX")]
    public ushort Index {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="REQUEST", DataType="hexBinary")]
    public byte[] Request {
        get;
        set;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS")]
[System.Xml.Serialization.XmlRootAttribute("receiveData", Namespace="http://PI/2012/FDI/PROFILE/PROFIBUS", IsNullable=false)]
public class ProfibusTransferResultData {
    
    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="REPLY", DataType="hexBinary")]
    public byte[] Reply {
        get;
        set;
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="RESPONSE_CODES", DataType="hexBinary")]
    public byte[] ResponseCodes {
        get;
        set;
    }
}
}
