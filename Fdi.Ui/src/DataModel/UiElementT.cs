namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A UID element that can be hidden. (UID schema type UiElementT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class UiElementT : LabelHelpT {
        
        public bool Visibility { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibilitySpecified { get; set; }
    }
}
