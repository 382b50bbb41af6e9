namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// An axis of a chart or graph. (UID schema type AxisT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class AxisT : LabelHelpT {
        
        public string Unit { get; set; }

        public VariantT MinimumValue { get; set; }

        public VariantT MaximumValue { get; set; }

        public DisplayedRangeT DisplayedRange { get; set; }

        public string Name { get; set; }

        public ScalingT Scaling { get; set; }
    }
}
