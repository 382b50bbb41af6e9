namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A waveform of horizontal lines at the Y values. (UID schema type WaveformTypeHorizontalT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class WaveformTypeHorizontalT {
        
        public WaveformValuesT Yvalues { get; set; }
    }
}
