namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A running action asks to show a menu. (UID schema type UidRequestT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class UidRequestT {
        
        public string UidRef { get; set; }

        public ButtonListT ButtonList { get; set; }
    }
}
