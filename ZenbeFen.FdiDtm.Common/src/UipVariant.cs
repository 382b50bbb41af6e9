using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     This specification element provides information about the Uip, used for this Dtm.
    /// </summary>
    /// <remarks>
    ///     This specification element provides information about the Uip, used for this Dtm.
    /// </remarks>
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    [XmlType(Namespace = "http://fdi-cooperation.com/2010/package")]
    public class UipVariant
    {
        /// <remarks />
        [XmlElement(Namespace = "", DataType = "ID")]
        public string Variant { get; set; }

        /// <remarks />
        [XmlElement(Namespace = "")]
        public string Version { get; set; }

        /// <remarks />
        [XmlElement(Namespace = "")]
        public Platform PlatformId { get; set; }

        /// <remarks />
        [XmlElement(Namespace = "")]
        public string RuntimeId { get; set; }

        /// <remarks />
        [XmlElement(Namespace = "")]
        public string CpuInformation { get; set; }

        /// <remarks />
        [XmlElement(Namespace = "")]
        public string StartElementName { get; set; }

        /// <remarks />
        [XmlArray(ElementName = "ListOfDocuments", Namespace = "", IsNullable = true)]
        [XmlArrayItem(ElementName = "Document", Namespace = "", DataType = "ID", IsNullable = false)]
        public List<string> Documents { get; set; }
    }
}
