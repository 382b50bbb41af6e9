/*
 * Holds the type of a value that a running action asks for, as one choice among five element forms
 * serialized by XmlSerializer.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The type of an input value. (UID schema type InputValueTypeT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class InputValueTypeT {
        
        /// <summary>
        /// The five types differ, so Item's runtime type selects the element name; storing any
        /// other type fails on serialization.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BitEnumeration", typeof(BitEnumerationItemListT))]
        [System.Xml.Serialization.XmlElementAttribute("DateTimeType", typeof(DateTimeDataT))]
        [System.Xml.Serialization.XmlElementAttribute("Enumeration", typeof(EnumerationItemListT))]
        [System.Xml.Serialization.XmlElementAttribute("NumericType", typeof(NumericDataT))]
        [System.Xml.Serialization.XmlElementAttribute("StringType", typeof(StringT))]
        public object Item { get; set; }
    }
}
