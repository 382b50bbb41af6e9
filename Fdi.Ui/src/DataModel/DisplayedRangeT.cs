namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The parameters that hold the shown range of an axis. (UID schema type DisplayedRangeT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class DisplayedRangeT {
        
        public string NodePathViewMinimum { get; set; }

        public string NodePathViewMaximum { get; set; }
    }
}
