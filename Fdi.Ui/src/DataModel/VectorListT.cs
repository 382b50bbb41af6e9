namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The vectors of a grid. (UID schema type VectorListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class VectorListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Vector")]
        public VectorT[] Vector { get; set; }
    }
}
