namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The bits of a bit enumeration. (UID schema type BitEnumerationItemListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class BitEnumerationItemListT {
        
        [System.Xml.Serialization.XmlElementAttribute("BitEnumerationItem")]
        public BitEnumerationItemT[] BitEnumerationItem { get; set; }
    }
}
