namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The options offered to the user. (UID schema type OptionListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class OptionListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Option")]
        public LabelT[] Option { get; set; }
    }
}
