namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The value a running action asks for. (UID schema type InputValueT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class InputValueT : LabelHelpT {
        
        public VariantT InitialValue { get; set; }

        public InputValueTypeT Type { get; set; }

        public RangeListT RangeList { get; set; }
    }
}
