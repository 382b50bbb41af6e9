namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// One row or column of a grid. (UID schema type VectorT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class VectorT {
        
        public string Heading { get; set; }

        public VectorItemsT Items { get; set; }
    }
}
