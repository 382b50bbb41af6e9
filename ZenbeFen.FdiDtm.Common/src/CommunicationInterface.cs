using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Xml.Schema;

namespace ZenbeFen.FdiDtm.Common
{
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.0.30319.1")]
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlType(TypeName = "Interface", Namespace = "http://fdi-cooperation.com/2010/package"), DataContract]
    public class CommunicationInterface
    {
        [XmlArray("ListOfCommunicationProfiles", Form = XmlSchemaForm.None, ElementName = "ListOfCommunicationProfiles", Namespace = ""), DataMember(IsRequired = true)]
        [XmlArrayItem(ElementName = "CommunicationProfile", Form = XmlSchemaForm.None, Namespace = "")]
        public List<string> CommunicationProfiles { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified), DataMember(IsRequired = true)]
        public string Version { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified), DataMember(IsRequired = true)]
        public string Manufacturer { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified), DataMember(IsRequired = true)]
        public string DeviceModel { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified), DataMember(IsRequired = true)]
        public CommunicationRole CommunicationRole { get; set; }

        [XmlArray("ListOfCommunicationProfileSupportFiles", Form = XmlSchemaForm.None, ElementName = "ListOfCommunicationProfileSupportFiles", Namespace = ""), DataMember(IsRequired = true)]
        [XmlArrayItem(ElementName = "CommunicationProfileSupportFile", Form = XmlSchemaForm.None, Namespace = "")]
        public List<string> CommunicationProfileSupportFiles { get; set; }

        public override string ToString() => DeviceModel;
    }
}
