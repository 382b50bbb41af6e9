namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Presentation of a numeric parameter. (UID schema type NumericTemplateT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class NumericTemplateT {
        
        public VariantOptionListT Options { get; set; }

        public NumericDataT DataType { get; set; }
    }
}
