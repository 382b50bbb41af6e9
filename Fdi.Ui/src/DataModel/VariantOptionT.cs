namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A named value offered for a numeric parameter. (UID schema type VariantOptionT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class VariantOptionT : LabelHelpT {
        
        public VariantT Value { get; set; }
    }
}
