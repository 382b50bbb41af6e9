using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// A UIP that a device type of the package catalog supports (ListOfSupportedUips/SupportedUip).
    /// </summary>
    [System.Serializable]
    [XmlType(Namespace = "http://fdi-cooperation.com/2010/package")]
    public class SupportedUip
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string UipGuid { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool Optional { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Version { get; set; }
    }
}
