using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.Common
{


    [XmlTypeAttribute(Namespace = "http://fdi-cooperation.com/2010/package")]
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [Serializable()]
    [DataContractAttribute()]
    public enum PackageType
    {

        [EnumMemberAttribute()]
        Device,

        [EnumMemberAttribute()]
        Uip,

        [EnumMemberAttribute()]
        Communication,

        [EnumMemberAttribute()]
        Profile,
    }

    [XmlTypeAttribute(Namespace = "http://fdi-cooperation.com/2010/package")]
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [Serializable()]
    [DataContractAttribute()]
    public enum Platform
    {

        [EnumMemberAttribute()]
        Workstation,

        [EnumMemberAttribute()]
        Mobile,

        [EnumMemberAttribute()]
        WorkstationAndMobile,
    }

    [XmlTypeAttribute(Namespace = "http://fdi-cooperation.com/2010/package", TypeName = "UipStyleT")]
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [Serializable()]
    [DataContractAttribute()]
    public enum UipStyle
    {

        [EnumMemberAttribute(Value = "WINDOW")]
        Window,

        [EnumMemberAttribute(Value = "DIALOG")]
        Dialog,
    }
}
