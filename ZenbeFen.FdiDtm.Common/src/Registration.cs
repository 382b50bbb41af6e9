using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// One registration of a device type in the FDI registration certificate (ListOfRegistrations/Registration).
    /// </summary>
    [System.Serializable]
    [XmlType(Namespace = "http://fdi-cooperation.com/2010/package")]
    public class Registration
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public RegistrationData RegistrationData { get; set; }
    }

    /// <summary>
    /// The text content of a registration.
    /// </summary>
    [System.Serializable]
    [XmlType(Namespace = "http://fdi-cooperation.com/2010/package")]
    public class RegistrationData
    {
        [XmlText]
        public string Value { get; set; }
    }
}
