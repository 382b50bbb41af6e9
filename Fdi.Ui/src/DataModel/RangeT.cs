namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A range of valid values. (UID schema type RangeT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class RangeT {
        
        public VariantT MinimumValue { get; set; }

        public VariantT MaximumValue { get; set; }
    }
}
