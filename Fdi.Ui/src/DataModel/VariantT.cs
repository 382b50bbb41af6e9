/*
 * Carries one FDI variant value as XML. Item holds the value, and ItemElementName records which of
 * ten element names it is written under, because several names share one CLR type.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A value of one of the FDI variant types. (UID schema type VariantT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class VariantT {
        
        /// <summary>
        /// DateTime, Date and Time all map to System.DateTime, and four names map to string, so the
        /// type alone cannot choose the element. XmlChoiceIdentifier makes the serializer use
        /// ItemElementName instead. Integer and UnsignedInteger are kept as strings, so their
        /// digits pass through unchanged whatever their size.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Boolean", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("Date", typeof(System.DateTime), DataType="date")]
        [System.Xml.Serialization.XmlElementAttribute("DateTime", typeof(System.DateTime))]
        [System.Xml.Serialization.XmlElementAttribute("Double", typeof(double))]
        [System.Xml.Serialization.XmlElementAttribute("Duration", typeof(string), DataType="duration")]
        [System.Xml.Serialization.XmlElementAttribute("Float", typeof(float))]
        [System.Xml.Serialization.XmlElementAttribute("Integer", typeof(string), DataType="integer")]
        [System.Xml.Serialization.XmlElementAttribute("String", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Time", typeof(System.DateTime), DataType="time")]
        [System.Xml.Serialization.XmlElementAttribute("UnsignedInteger", typeof(string), DataType="nonNegativeInteger")]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item { get; set; }

        /// <summary>
        /// Before writing, set this to the member for the element that matches Item, for example
        /// the Date member for a DateTime meant as an xs:date. Reading fills it from the element it
        /// found.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FdiVariantType ItemElementName { get; set; }
    }
}
