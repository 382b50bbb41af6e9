namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The named values offered for a string parameter. (UID schema type StringOptionListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class StringOptionListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Option")]
        public StringOptionT[] Option { get; set; }
    }
}
