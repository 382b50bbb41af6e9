namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The valid ranges of a value. (UID schema type RangeListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class RangeListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Range")]
        public RangeT[] Range { get; set; }
    }
}
