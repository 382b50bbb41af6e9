namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// An image of the device description. (UID schema type ImageT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ImageT : UiElementT {
        
        public ImageLinkT Link { get; set; }

        public string NodePath { get; set; }

        public bool Inline { get; set; }

        public bool AlignLeft { get; set; }

        public bool AlignRight { get; set; }
    }
}
