namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// What clicking an image opens or runs. (UID schema type ImageLinkT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ImageLinkT {
        
        [System.Xml.Serialization.XmlElementAttribute("Menu", typeof(MenuReferenceT))]
        [System.Xml.Serialization.XmlElementAttribute("Action", typeof(ActionT))]
        [System.Xml.Serialization.XmlElementAttribute("Plugin", typeof(PluginT))]
        public object Item { get; set; }
    }
}
