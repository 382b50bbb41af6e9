namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The waveforms of a graph. (UID schema type WaveformListT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class WaveformListT {
        
        [System.Xml.Serialization.XmlElementAttribute("Waveform")]
        public WaveformT[] Waveform { get; set; }
    }
}
