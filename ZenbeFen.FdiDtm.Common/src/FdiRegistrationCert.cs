using System.Collections.Generic;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.Common
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://fdi-cooperation.com/2010/package")]
    [System.Xml.Serialization.XmlRootAttribute("FdiRegistrationCert", Namespace = "http://fdi-cooperation.com/2010/package", IsNullable = false)]
    public class FdiRegistrationCert
    {

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PackageId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Version { get; set; }

        [System.Xml.Serialization.XmlArrayAttribute("ListOfRegDeviceTypes", Form = System.Xml.Schema.XmlSchemaForm.None, ElementName = "ListOfRegDeviceTypes", Namespace = "")]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName = "RegDeviceType", Form = System.Xml.Schema.XmlSchemaForm.None, Namespace = "")]
        public List<RegDeviceType> RegDeviceTypes { get; set; }

    }

}
