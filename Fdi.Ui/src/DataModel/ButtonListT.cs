namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The buttons of a menu shown by a running action. (UID schema type ButtonListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ButtonListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Button")]
        public LabelT[] Button { get; set; }
    }
}
