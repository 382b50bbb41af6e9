namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The axes of a chart or graph. (UID schema type AxisListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class AxisListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Axis")]
        public AxisT[] Axis { get; set; }
    }
}
