namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The named values offered for a numeric parameter. (UID schema type VariantOptionListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class VariantOptionListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Option")]
        public VariantOptionT[] Option { get; set; }
    }
}
