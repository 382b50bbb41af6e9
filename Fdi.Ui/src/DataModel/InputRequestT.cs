namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A running action asks the user for a value. (UID schema type InputRequestT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class InputRequestT {
        
        public string Prompt { get; set; }

        public InputValueT InputValue { get; set; }
    }
}
