/*
 * Describes, for XmlSerializer, how one parameter is shown: a single template object chosen by its
 * XML element name, plus an optional size.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// How a parameter is presented and edited, and its size in bytes. (UID schema type UiTemplateT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class UiTemplateT {
        
        /// <summary>
        /// The serializer picks the element name from the runtime type of Item, so Item must hold
        /// one of these five types or be null. For example, a StringTemplateT is written as a
        /// String element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Enumeration", typeof(EnumerationItemListT))]
        [System.Xml.Serialization.XmlElementAttribute("BitEnumeration", typeof(BitEnumerationItemListT))]
        [System.Xml.Serialization.XmlElementAttribute("DateTime", typeof(DateTimeDataT))]
        [System.Xml.Serialization.XmlElementAttribute("Numeric", typeof(NumericTemplateT))]
        [System.Xml.Serialization.XmlElementAttribute("String", typeof(StringTemplateT))]
        public object Item { get; set; }

        public int UiTemplateSize { get; set; }

        /// <summary>
        /// UiTemplateSize is written only while this is true, and reading sets it when the element
        /// is present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UiTemplateSizeSpecified { get; set; }
    }
}
