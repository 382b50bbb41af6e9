namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The string type of an input value and its length. (UID schema type StringT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class StringT {
        
        public StringDataT DataType { get; set; }

        public uint Length { get; set; }
    }
}
