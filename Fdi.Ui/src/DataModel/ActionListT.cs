namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A list of actions that run in order. (UID schema type ActionListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ActionListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Action")]
        public ActionT[] Action { get; set; }
    }
}
