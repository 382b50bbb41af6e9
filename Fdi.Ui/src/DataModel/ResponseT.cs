namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// An answer without data. (UID schema type ResponseT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ResponseT {
        
    }
}
