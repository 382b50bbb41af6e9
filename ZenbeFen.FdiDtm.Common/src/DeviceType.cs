using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.Common
{
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.0.30319.1")]
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlType(Namespace = "http://fdi-cooperation.com/2010/package")]
    public class DeviceType
    {
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("value", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public List<LocalizedString> Name { get; set; }

        [XmlElement("ClassificationId", Form = XmlSchemaForm.Unqualified)]
        public string Classification { get; set; }

        [XmlIgnore]
        public ClassificationId ClassificationId
        {
            get
            {
                if (!System.Enum.TryParse(Classification, out ClassificationId id))
                {
                    return ClassificationId.UNIVERSAL;
                }
                return id;
            }
        }

        [XmlArray("ListOfInterfaces", Form = XmlSchemaForm.None, Namespace = "", IsNullable = false)]
        [XmlArrayItem("Interface", Form = XmlSchemaForm.None, Namespace = "", IsNullable = false)]
        public List<CommunicationInterface> Interfaces { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Edd { get; set; }

        [XmlArray("ListOfSupportedDeviceRevisions", Form = XmlSchemaForm.None, Namespace = "", IsNullable = true)]
        [XmlArrayItem("DeviceRevision", Form = XmlSchemaForm.None, Namespace = "", IsNullable = false)]
        public List<string> SupportedDeviceRevisions { get; set; }

        [XmlArray("ListOfImages", Form = XmlSchemaForm.None, Namespace = "", IsNullable = true)]
        [XmlArrayItem("Image", Form = XmlSchemaForm.None, Namespace = "", IsNullable = false)]
        public List<string> Images { get; set; }

        [XmlArray("ListOfDocuments", Form = XmlSchemaForm.None, Namespace = "", IsNullable = true)]
        [XmlArrayItem("Document", Form = XmlSchemaForm.None, Namespace = "", IsNullable = false)]
        public List<string> Documents { get; set; }

        [XmlArray("ListOfSupportedUips", Form = XmlSchemaForm.None, Namespace = "", IsNullable = true)]
        [XmlArrayItem("SupportedUip", Form = XmlSchemaForm.None, Namespace = "", IsNullable = false)]
        public List<SupportedUip> SupportedUips { get; set; }
    }
}
