using System;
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
    [System.Xml.Serialization.XmlRootAttribute("UipCatalog", Namespace = "http://fdi-cooperation.com/2010/package", IsNullable = false)]
    public class Uip
    {

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public string UipId { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public string Version { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public string FdiVersionSupported { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public string Additional { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Style", Namespace = "")]
        public string Style { get; set; }

        [XmlIgnore]
        public UipStyle UipStyle
        {
            get
            {
                if (!Enum.TryParse(Style, ignoreCase: true, result: out UipStyle style))
                {
                    return UipStyle.Dialog;
                }
                return style;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("ListOfUipVariants", Form = System.Xml.Schema.XmlSchemaForm.None, Namespace = "", IsNullable = false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("UipVariant", Form = System.Xml.Schema.XmlSchemaForm.None, Namespace = "")]
        public List<UipVariant> UIPVariants { get; set; }

    }
}
