namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// One bit (mask) of a bit enumeration. (UID schema type BitEnumerationItemT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class BitEnumerationItemT : LabelHelpT {
        
        public ulong Value { get; set; }
    }
}
