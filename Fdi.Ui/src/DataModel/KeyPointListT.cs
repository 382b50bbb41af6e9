namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The key points of a waveform. (UID schema type KeyPointListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class KeyPointListT {
        
        public WaveformValuesT Xvalues { get; set; }

        public WaveformValuesT Yvalues { get; set; }
    }
}
