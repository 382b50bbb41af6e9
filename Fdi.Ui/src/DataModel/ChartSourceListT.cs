namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The sources of a chart. (UID schema type ChartSourceListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ChartSourceListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Source")]
        public ChartSourceT[] Source { get; set; }
    }
}
