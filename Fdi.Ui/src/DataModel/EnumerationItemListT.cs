namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The values of an enumeration. (UID schema type EnumerationItemListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class EnumerationItemListT {
        
        [System.Xml.Serialization.XmlElementAttribute("EnumerationItem")]
        public EnumerationItemT[] EnumerationItem { get; set; }
    }
}
