namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// An image of the device description. (UID schema type ImageT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ImageT : UiElementT {
        
        public ImageLinkT Link { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NodePath { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Inline { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AlignLeft { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AlignRight { get; set; }
    }
}
