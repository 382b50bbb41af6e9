using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     This specification element describes a specific DeviceType with specific registration Info.
    /// </summary>
    /// <remarks>
    ///     This specification element describes a specific DeviceType with specific registration Info.
    /// </remarks>
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    [XmlType(Namespace = "http://fdi-cooperation.com/2010/package")]
    public class RegDeviceType
    {
        /// <remarks />
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Manufacturer { get; set; }

        /// <remarks />
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string DeviceModel { get; set; }

        /// <remarks />
        [XmlArray(ElementName = "ListOfRegistrations", Namespace = "")]
        [XmlArrayItem(ElementName = "Registration", Namespace = "")]
        public List<Registration> Registrations { get; set; }
    }
}
