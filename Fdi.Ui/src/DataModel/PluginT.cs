namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A user interface plug-in (UIP) of the device. (UID schema type PluginT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class PluginT : LabelHelpT {
        
        public string Identifier { get; set; }

        public bool Visibility { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibilitySpecified { get; set; }
    }
}
