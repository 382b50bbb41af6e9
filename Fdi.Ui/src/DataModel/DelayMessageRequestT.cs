namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A running action shows a message for some seconds. (UID schema type DelayMessageRequestT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class DelayMessageRequestT {
        
        public string Message { get; set; }

        public uint Delay { get; set; }
    }
}
