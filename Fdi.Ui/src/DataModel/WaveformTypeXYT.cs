namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A waveform of X/Y points. (UID schema type WaveformTypeXYT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class WaveformTypeXYT {
        
        public WaveformValuesT Xvalues { get; set; }

        public WaveformValuesT Yvalues { get; set; }

        public string NumberOfPoints { get; set; }
    }
}
