namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// One value of an enumeration. (UID schema type EnumerationItemT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class EnumerationItemT : LabelHelpT {
        
        public ulong Value { get; set; }
    }
}
