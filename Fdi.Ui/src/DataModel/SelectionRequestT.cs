namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A running action asks the user to pick one option. (UID schema type SelectionRequestT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class SelectionRequestT {
        
        public string Prompt { get; set; }

        public OptionListT OptionList { get; set; }
    }
}
