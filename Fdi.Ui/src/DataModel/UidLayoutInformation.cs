namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The root of a UID document: a menu layout, an action request or an action response. (UID schema type UidLayoutInformation, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://fdi.org/2010/client", IsNullable=false)]
    public partial class UidLayoutInformation {
        
        [System.Xml.Serialization.XmlElementAttribute("Menu", typeof(MenuT))]
        [System.Xml.Serialization.XmlElementAttribute("ActionRequest", typeof(ActionRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("ActionResponse", typeof(ActionResponseT))]
        public object Item { get; set; }
    }
}
