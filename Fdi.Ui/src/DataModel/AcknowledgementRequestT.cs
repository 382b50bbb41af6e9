namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A running action shows a message and waits for the user. (UID schema type AcknowledgementRequestT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class AcknowledgementRequestT {
        
        public string Message { get; set; }
    }
}
