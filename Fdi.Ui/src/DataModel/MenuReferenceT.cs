namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A reference to a menu that is shown on its own (window, dialog, table). (UID schema type MenuReferenceT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class MenuReferenceT : LabelHelpT {
        
        public string NodePath { get; set; }

        public MenuStyleT Style { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StyleSpecified { get; set; }

        public bool Visibility { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibilitySpecified { get; set; }

        public bool Review { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReviewSpecified { get; set; }
    }
}
