namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A running action asks the user to edit a parameter. (UID schema type ParameterInputRequestT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ParameterInputRequestT {
        
        public string Prompt { get; set; }

        public ParameterT Parameter { get; set; }
    }
}
